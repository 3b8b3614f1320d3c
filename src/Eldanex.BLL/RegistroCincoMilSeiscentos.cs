/*
 * Validates one pipe-delimited line of register 5600 and records each problem through addErro from
 * BaseRegistro, checking every field even after others fail. Within a field the tests are chained,
 * so only that field's first failure is reported. The emission-date rule reads the period from
 * Registro0000, which must be assigned first. The emitter code is looked up in the 0150 list. The
 * access key and the SER/NUM_DOC/emitter combination are checked for repeats separately in the
 * 5200, 5400 and 5600 lists, each at that register's own field positions.
 */
using System;
using System.Collections.Generic;
using Eldanex.Entities;
using System.Linq;


namespace Eldanex.BLL
{
    /// <summary>
    /// The four lists are only read here, so one instance can validate many 5600 lines against the
    /// same data.
    /// </summary>
    public class RegistroCincoMilSeiscentos : BaseRegistro, IValidaRegistro
    {
        #region VARIAVES

        /// <summary>
        /// lista de registros 0150 para comparação
        /// </summary>
        private List<string> _listaRegistroCentoCinquenta;

        /// <summary>
        /// Lista de registros 5200 para comparação
        /// </summary>
        private List<string> _listaRegistroCincoMilDuzentos;

        /// <summary>
        /// Lista de registros 5400 para comparação
        /// </summary>
        private List<string> _listaRegistroCincoMilQuatrocentos;

        /// <summary>
        /// Lista de registros 5600 para comparação
        /// </summary>
        private List<string> _listaRegistroCincoMilSeiscentos;

        /// <summary>
        /// Registro 0000 para comparações
        /// </summary>
        private string registro0000;
        #endregion
        #region Construtor

        /// <summary>
        /// Stores references to the caller's lists, not copies. None may be null, because the LINQ
        /// checks below enumerate them directly.
        /// </summary>
        public RegistroCincoMilSeiscentos (List<string> listaRegistroCentoCinquenta, List<string> listaRegistroCincoMilDuzentos, List<string> listaRegistroCincoMilQuatrocentos, List<string> listaRegistroCincoMilSeiscentos)
        {
            _listaRegistroCentoCinquenta = listaRegistroCentoCinquenta;
            _listaRegistroCincoMilDuzentos = listaRegistroCincoMilDuzentos;
            _listaRegistroCincoMilQuatrocentos = listaRegistroCincoMilQuatrocentos;
            _listaRegistroCincoMilSeiscentos = listaRegistroCincoMilSeiscentos;
        }

        #endregion
        #region IValidaRegistro Members

        /// <summary>
        /// Valida o registro 5600 do arquivo DIME
        /// </summary>
        /// <param name="_line">linha a ser consistida</param>
        /// <param name="_nLine">número da linha a ser consistida</param>
        public void ValidaRegistro(string _line, int _nLine)
        {
            // Empty pieces are kept, so fields 02 to 10 sit at indexes 1 to 9, and index 0 is not
            // examined.
            string[] registro = _line.Split('|');

            // Exactly 10 pieces are required. Any other count records only this error and skips
            // every field, which keeps indexes 1 to 9 in range.
            if (registro.Length != 10)
            {
                addErro(_nLine,
                    String.Format(Constantes.VALIDACAONUMEROCAMPOS,
                        _nLine, Constantes.Reg5600), Constantes.Reg5600, null);
            }
            else
            {
                #region CAMPO 02 - DATA DE EMISSÃO

                //Campo 02 - Verifica se o campo é obrigatório
                if (registro[1].Trim().Equals(""))
                {
                    // Here an all-space value also counts as missing, because of Trim. Most later
                    // fields use IsNullOrEmpty instead, which lets such a value through to their
                    // size or format tests.
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5600, "DT_EMISSAO"), Constantes.Reg5600,
                        "DT_EMISSAO");
                }
                else
                {
                    // Campo 02 - Verifica o tamanho do campo
                    if (registro[1].Length != 8)
                    {
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5600, "DT_EMISSAO"), Constantes.Reg5600,
                            "DT_EMISSAO");
                    }
                    else
                    {
                        // Campo 02 - Verifica se a data está no formado DDMMYYYY
                        if (!validarDataDDMMYYYY(registro[1].ToString()))
                        {
                            addErro(_nLine,
                                String.Format(Constantes.VALIDACAOCAMPO,
                                    _nLine, Constantes.Reg5600, "DT_EMISSAO"), Constantes.Reg5600,
                                "DT_EMISSAO");
                        }
                        else
                        {
                            //Campo 2 - Data e emissão deve ser menor ou igual ao período de apuração informado no Registro 0000 Campo 05
                            var reg0000Split = Registro0000.Split(Constantes.Pipe);
                            // Registro0000 must be set, and its index 4, the period, needs at
                            // least five pieces. An empty or non-MMYYYY period skips the rule
                            // without raising an error.
                            if (!string.IsNullOrEmpty(reg0000Split[4]))
                            {
                                if (validarDataMMYYYY(reg0000Split[4]))
                                {
                                    // The period is MMYYYY, so "062024" becomes 1 June 2024; the
                                    // emission date is rebuilt from DDMMYYYY by position.
                                    DateTime dataRegistro0000 = new DateTime(int.Parse(reg0000Split[4].Substring(2, 4)), int.Parse(reg0000Split[4].Substring(0, 2)), 1);
                                    DateTime dataEmissão = new DateTime(int.Parse(registro[1].Substring(4, 4)), int.Parse(registro[1].Substring(2, 2)), int.Parse(registro[1].Substring(0, 2)));
                                    // Year is compared first, then month, so the day never
                                    // matters. Against period 062024, the dates 15072024 and
                                    // 01012025 are rejected, while 30062024 and 15122023 pass.
                                    if (dataEmissão.Year > dataRegistro0000.Year)
                                    {
                                        addErro(_nLine,
                                            String.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                                _nLine, Constantes.Reg5600, "DT_EMISSAO", "Data de Emissão deve ser menor ou igual ao Período de Apuração !"), Constantes.Reg5600,
                                            "DT_EMISSAO");
                                    }
                                    else if (dataEmissão.Year == dataRegistro0000.Year)
                                    {
                                        if (dataEmissão.Month > dataRegistro0000.Month)
                                        {
                                            addErro(_nLine,
                                                String.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                                    _nLine, Constantes.Reg5600, "DT_EMISSAO", "Data de Emissão deve ser menor ou igual ao Período de Apuração !"), Constantes.Reg5600,
                                                "DT_EMISSAO");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region CAMPO 03 TIPO DE DOCUMENTO

                // Campo 03 - Verifica se o campo numérico é obrigatório
                if (string.IsNullOrEmpty(registro[2]))
                {
                    // IsNullOrEmpty treats "  " as present. Two spaces pass the length-2 test and
                    // must then be found by pesquisarDocumentosFiscaisICMS.
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5600, "TIP_DOC"), Constantes.Reg5600,
                        "TIP_DOC");
                }
                else
                {
                    // Campo 03 - Verifica o tamanho do campo
                    if (registro[2].Length != 2)
                    {
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5600, "TIP_DOC"), Constantes.Reg5600,
                            "TIP_DOC");
                    }
                    else
                    {
                        // Campo 03 - Verifica a tabela documentos fiscais
                        if (!pesquisarDocumentosFiscaisICMS(registro[2]))
                        {
                            addErro(_nLine,
                                String.Format(Constantes.VALIDACAOCAMPO,
                                    _nLine, Constantes.Reg5600, "TIP_DOC"), Constantes.Reg5600,
                                "TIP_DOC");
                        }
                    }
                }
                #endregion

                #region CAMPO 04 SÉRIE
                if (!registro[3].Trim().Equals(""))
                {
                    // SER is optional. When present it must be exactly three characters, and its
                    // content is not checked.
                    if (registro[3].Length != 3)
                    {
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5600, "SER"), Constantes.Reg5600,
                            "SER");
                    }
                }
                #endregion

                #region CAMPO 05 NÚMERO DA NOTA FISCAL
                // Campo 05 - Verifica se o campo numérico é obrigatório
                if (string.IsNullOrEmpty(registro[4]))
                {
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5600, "NUM_DOC"), Constantes.Reg5600,
                        "NUM_DOC");
                }
                else
                {
                    // Campo 05 - Verifica o tamanho do campo
                    if (registro[4].Length > 18)
                    {
                        // Up to 18 characters are allowed, and validarNumero then decides whether
                        // the content is numeric.
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5600, "NUM_DOC"), Constantes.Reg5600,
                            "NUM_DOC");
                    }
                    else
                    {
                        // Campo 05 - Verifica se o campo contém apenas caracteres numéricos
                        if (!validarNumero(registro[4]))
                        {
                            addErro(_nLine,
                                String.Format(Constantes.VALIDACAOCAMPO,
                                    _nLine, Constantes.Reg5600, "NUM_DOC"), Constantes.Reg5600,
                                "NUM_DOC");
                        }
                    }
                }
                #endregion

                #region CAMPO 06 CÓDIGO DO FORNECEDOR

                // Campo 06 - Verifica se o campo numérico é obrigatório
                if (string.IsNullOrEmpty(registro[5]))
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5600, "COD_EMITENTE"), Constantes.Reg5600,
                        "COD_EMITENTE");
                else
                {
                    // Campo 06 - Verifica se o campo contém apenas caracteres numéricos
                    if (!validarNumero(registro[5]))
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5600, "COD_EMITENTE"), Constantes.Reg5600,
                            "COD_EMITENTE");
                    else if ((from p in _listaRegistroCentoCinquenta where (p.Split(Constantes.Pipe).Length > 1 && p.Split(Constantes.Pipe)[1].ToString().Equals(registro[5])) select p).Count() == 0)
                    {
                        // The emitter must equal field 02 (index 1) of some 0150 line, compared
                        // exactly with no trimming. Lines with a single piece are skipped.
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                _nLine, Constantes.Reg5600, "COD_EMITENTE", "Código do Emitente não informado no registro 0150, campo 02."), Constantes.Reg5600,
                            "COD_EMITENTE");
                    }
                }

                #endregion

                #region CAMPO 07 VALOR CONTÁBIL

                // Campo 07 - Verifica se o campo valor contábil é obrigatório
                if (string.IsNullOrEmpty(registro[6]))
                {
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5600, "VL_DOC"), Constantes.Reg5600,
                        "VL_DOC");
                }
                else
                {
                    // Campo 07 - Verifica se o campo valor contábil é decimal
                    if (!validarDecimal(registro[6]))
                    {
                        // Whether the value counts as a decimal is decided by validarDecimal on
                        // the value as read, without trimming; the two amounts below are handled
                        // the same way.
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5600, "VL_DOC"), Constantes.Reg5600,
                            "VL_DOC");
                    }
                }
                #endregion

                #region CAMPO 08 BASE DE CALCULO ICMS

                // Campo 08 - Verifica se o campo base de cálculo é obrigatório
                if (string.IsNullOrEmpty(registro[7]))
                {
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5600, "VL_BC_ICMS"), Constantes.Reg5600,
                        "VL_BC_ICMS");
                }
                else
                {
                    // Campo 08 - Verifica se o campo base de cálculo é decimal
                    if (!validarDecimal(registro[7]))
                    {
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5600, "VL_BC_ICMS"), Constantes.Reg5600,
                            "VL_BC_ICMS");
                    }
                }
                #endregion

                #region CAMPO 09 VALOR DO ICMS

                // Campo 09 - Verifica se o campo valor do ICMS é obrigatório
                if (string.IsNullOrEmpty(registro[8]))
                {
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5600, "VL_ICMS"), Constantes.Reg5600,
                        "VL_ICMS");
                }
                else
                {
                    // Campo 09 - Verifica se o campo valor do ICMS é decimal
                    if (!validarDecimal(registro[8]))
                    {
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5600, "VL_ICMS"), Constantes.Reg5600,
                            "VL_ICMS");
                    }
                }
                #endregion

                #region CAMPO 10 CHAVE DE ACESSO
                // Types "31" and "32" are compared exactly as read. For them an access key is
                // required, must be 44 characters and must pass validarChaveAcesso before the
                // repeat check runs.
                if (registro[2].Equals("31") || registro[2].Equals("32"))
                {
                    if (string.IsNullOrEmpty(registro[9]))
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                                _nLine, Constantes.Reg5600, "CHAVE_ACESSO"), Constantes.Reg5600,
                            "CHAVE_ACESSO");
                    else if (registro[9].Length != 44)
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5600, "CHAVE_ACESSO"), Constantes.Reg5600,
                            "CHAVE_ACESSO");
                    else if (!validarChaveAcesso(registro[9]))
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5600, "CHAVE_ACESSO"), Constantes.Reg5600,
                            "CHAVE_ACESSO");
                    else if (!((from p in _listaRegistroCincoMilDuzentos where (p.Split(Constantes.Pipe).Length > 11 && p.Split(Constantes.Pipe)[11].ToString().Equals(registro[9])) select p).Count() <= 1 && (from p in _listaRegistroCincoMilQuatrocentos where (p.Split(Constantes.Pipe).Length > 10 && p.Split(Constantes.Pipe)[10].ToString().Equals(registro[9])) select p).Count() <= 1 && (from p in _listaRegistroCincoMilSeiscentos where (p.Split(Constantes.Pipe).Length > 9 && p.Split(Constantes.Pipe)[9].ToString().Equals(registro[9])) select p).Count() <= 1))
                    {
                        // An error is raised when the key occurs more than once within a single
                        // list: at index 11 in 5200 lines, index 10 in 5400 lines and index 9 in
                        // 5600 lines, each guarded by a piece count. Counts are not added
                        // together, so a key found once in the 5200 list and once in the 5600 list
                        // passes.
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPODUPLICADO,
                                _nLine, Constantes.Reg5600, "CHAVE_ACESSO"), Constantes.Reg5600,
                            "CHAVE_ACESSO");
                    }
                }
                else
                {
                    // For every other document type the key must be empty, and any content, even
                    // spaces, is reported.
                    if (!string.IsNullOrEmpty(registro[9]))
                    {

                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                _nLine, Constantes.Reg5600, "CHAVE_ACESSO", "Campo não deve ser preenchido quando Tipo de Documento for diferente de 31 ou 32."), Constantes.Reg5600,
                            "CHAVE_ACESSO");
                    }
                }
                #endregion

                #region UNICIDADE SER + NUM_DOC + COD_REMETENTE
                // Unlike the key rule above, the type is trimmed here before being compared with
                // 31 and 32.
                if (registro[2].Trim() != "31" && registro[2].Trim() != "32")
                {
                    // The positions of the SER/NUM_DOC/emitter combination differ by list: indexes
                    // 4, 5 and 6 in 5200 lines, and 3, 4 and 5 in 5400 and 5600 lines, trimmed on
                    // both sides. An error needs two matches within one list; matches spread
                    // across lists are not added together.
                    if (!((from p in _listaRegistroCincoMilDuzentos where (p.Split(Constantes.Pipe).Length > 6 && p.Split(Constantes.Pipe)[4].ToString().Trim().Equals(registro[3].Trim()) && p.Split(Constantes.Pipe)[5].ToString().Trim().Equals(registro[4].Trim()) && p.Split(Constantes.Pipe)[6].ToString().Trim().Equals(registro[5].Trim())) select p).Count() <= 1 && (from p in _listaRegistroCincoMilQuatrocentos where (p.Split(Constantes.Pipe).Length > 5 && p.Split(Constantes.Pipe)[3].ToString().Trim().Equals(registro[3].Trim()) && p.Split(Constantes.Pipe)[4].ToString().Trim().Equals(registro[4].Trim()) && p.Split(Constantes.Pipe)[5].ToString().Trim().Equals(registro[5].Trim())) select p).Count() <= 1 && (from p in _listaRegistroCincoMilSeiscentos where (p.Split(Constantes.Pipe).Length > 5 && p.Split(Constantes.Pipe)[3].Trim().ToString().Equals(registro[3].Trim()) && p.Split(Constantes.Pipe)[4].ToString().Trim().Equals(registro[4].Trim()) && p.Split(Constantes.Pipe)[5].ToString().Trim().Equals(registro[5].Trim())) select p).Count() <= 1))
                    {
                        addErro(_nLine,
                        String.Format(Constantes.VALIDACAOCAMPODUPLICADO,
                            _nLine, Constantes.Reg5600, "Ser/Num_Doc/Cod_Remetente."), Constantes.Reg5600,
                        "SER, NUM_DOC e COD_REMETENTE");
                    }
                }
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// Holds the whole 0000 line. It must be assigned before ValidaRegistro for any line with a
        /// valid DT_EMISSAO, because that branch splits it and reads index 4.
        /// </summary>
        public string Registro0000
        {
            get { return registro0000; }
            set { registro0000 = value; }
        }
    }
}
