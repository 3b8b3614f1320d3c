/*
 * Validates one pipe-delimited line of register 5200 field by field and records every problem it
 * finds through addErro, inherited from BaseRegistro, instead of stopping at the first one. Within
 * a field the checks are chained, so only that field's first failure is reported, but the
 * remaining fields are still checked. The date rules read the period from the Registro0000 line,
 * which the caller must assign before ValidaRegistro runs. Participant and uniqueness checks look
 * up the 0150 list and the combined 5200/5400/5600 list given to the constructor. The method
 * returns nothing, so its result exists only as recorded errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldanex.Entities;


namespace Eldanex.BLL
{
    /// <summary>
    /// The two lists are only read here and never changed, so one instance can validate many lines
    /// against the same lists.
    /// </summary>
    public class RegistroCincoMilDuzentos : BaseRegistro, IValidaRegistro
    {
        #region VARIAVES

        /// <summary>
        /// lista de registros 0150 para comparação
        /// </summary>
        private List<string> _listaRegistroCentoCinquenta;

        /// <summary>
        /// Lista de registros 5200, 5400 e 5600 para comparação
        /// </summary>
        private List<string> _listaRegistroDuzentosQuatrocentosSeiscentos;  

        /// <summary>
        /// Registro 0000 para comparações
        /// </summary>
        private string registro0000;

        /// <summary>
        /// Armazena o valor do campo Periodo no Registro0000 para comparações
        /// </summary>
        private String periodo0000;
        #endregion
        #region Construtor

        /// <summary>
        /// Stores references to the caller's lists, not copies, so lines added to them later are
        /// seen by later validations. Neither list may be null, because the LINQ queries below
        /// enumerate them directly.
        /// </summary>
        public RegistroCincoMilDuzentos(List<string> listaRegistroCentoCinquenta, List<string> listaRegistroDuzentosQuatrocentosSeiscentos)
        {
            _listaRegistroCentoCinquenta = listaRegistroCentoCinquenta;
            _listaRegistroDuzentosQuatrocentosSeiscentos = listaRegistroDuzentosQuatrocentosSeiscentos;
        }

        #endregion
        /// <summary>
        /// Overwritten from index 4 of Registro0000 each time DT_EMISSAO or DT_E reaches its period
        /// check, so any value the caller set is replaced during validation.
        /// </summary>
        public String Periodo0000
        {
            get { return periodo0000; }
            set { periodo0000 = value; }
        }

        /// <summary>
        /// Holds the whole 0000 line. It must be set before ValidaRegistro for any line with a
        /// valid DT_EMISSAO or DT_E, because those branches split it and read index 4, which needs
        /// at least five pipe-separated pieces.
        /// </summary>
        public string Registro0000
        {
            get { return registro0000; }
            set { registro0000 = value; }
        }

        public void ValidaRegistro(string _line, int _nLine)
        {
            // Splitting on '|' keeps empty pieces, so an empty field still occupies its position.
            // Fields 02 to 12 sit at indexes 1 to 11, and index 0 is never examined.
            string[] registro = _line.Split('|');

            // Exactly 12 pieces are required. With any other count only this error is recorded and
            // no field is examined, which also keeps every later index access in range.
            if (registro.Length != 12)
            {
                addErro(_nLine,
                    String.Format(Constantes.VALIDACAONUMEROCAMPOS,
                        _nLine, Constantes.Reg5200), Constantes.Reg5200, null);
            }
            else
            {

                #region CAMPO 02 INDICADOR DE RECEITA EM DÓLAR-EXPORTAÇÃO
                // A blank or all-space value counts as missing. A value with surrounding spaces
                // passes this test but then fails the length-1 test below.
                if (registro[1].Trim().Equals(""))
                {
                    addErro(_nLine,
                        string.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5200, "IND_EXT"), Constantes.Reg5200,
                        "IND_EXT");
                }
                else if (registro[1].Length != 1)
                {
                    addErro(_nLine,
                        string.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                            _nLine, Constantes.Reg5200, "IND_EXT"), Constantes.Reg5200,
                        "IND_EXT");
                }
                else if (!registro[1].Equals("0") && !registro[1].Equals("1"))
                {
                    // Only "0" and "1" are accepted, and the same raw value later selects which
                    // entry-month rule applies to DT_E.
                    addErro(_nLine,
                        string.Format(Constantes.VALIDACAOCAMPO,
                            _nLine, Constantes.Reg5200, "IND_EXT"), Constantes.Reg5200,
                        "IND_EXT");
                
                }
                #endregion

                #region CAMPO 03 DATA DA EMISSÃO
                //Campo 03 - Verifica se o campo é obrigatório
                if (registro[2].Trim().Equals(""))
                {
                    addErro(_nLine,
                        string.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5200, "DT_EMISSAO"), Constantes.Reg5200,
                        "DT_EMISSAO");
                }
                else
                {
                    // Campo 03 - Verifica o tamanho do campo
                    if (registro[2].Length != 8)
                    {
                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5200, "DT_EMISSAO"), Constantes.Reg5200,
                            "DT_EMISSAO");
                    }
                    else
                    {
                        // Campo 03 - Verifica se a data está no formado DDMMYYYY
                        if (!validarDataDDMMYYYY(registro[2]))
                        {
                            addErro(_nLine,
                                string.Format(Constantes.VALIDACAOCAMPO,
                                    _nLine, Constantes.Reg5200, "DT_EMISSAO"), Constantes.Reg5200,
                                "DT_EMISSAO");
                        }
                        else
                        {
                            // Reached only with a valid DT_EMISSAO. It reads field 05 of the 0000
                            // line (index 4) and stores it in Periodo0000.
                            String[] reg0000Split = Registro0000.Split(Constantes.Pipe);
                            
                            Periodo0000 = reg0000Split[4];

                            // DDMMYYYY is taken apart by position. For "15072024", the year 2024
                            // comes from Substring(4,4), the month 07 from Substring(2,2) and the
                            // day 15 from Substring(0,2).
                            DateTime dtEmissao = new DateTime(Convert.ToInt32(registro[2].Substring(4, 4)), Convert.ToInt32(registro[2].Substring(2, 2)), Convert.ToInt32(registro[2].Substring(0, 2)));
                            DateTime dtPeriodo = DateTime.MinValue;

                            // Campo 03 - Verifica se o mês/ano da Data de Emissão é menor ou igual ao Periodo do Reg0000
                            if (validarDataMMYYYY(Periodo0000))
                            {
                                // The period is MMYYYY, so "062024" becomes 1 June 2024. If
                                // validarDataMMYYYY rejects the period, the comparison is skipped
                                // and no error is raised.
                                dtPeriodo = new DateTime(int.Parse(Periodo0000.Substring(2, 4)), int.Parse(Periodo0000.Substring(0, 2)), 1);
                                // Emission is reduced to the first day of its month so that only
                                // month and year count. For example, 15072024 becomes 1 July 2024,
                                // which is later than 1 June 2024 and raises an error, while any
                                // day in June 2024 passes.
                                if (DateTime.Compare(new DateTime(dtEmissao.Year, dtEmissao.Month, 1), dtPeriodo) > 0)
                                {
                                    addErro(_nLine,
                                              string.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                                   _nLine, Constantes.Reg5200, "DT_EMISSAO", "Não é permitido nesse campo data de emissão cuja mês/ano seja superior ao período informado no registro 0000, Campo 05."), Constantes.Reg5200,
                                               "DT_EMISSAO");
                                }
                            }
                        }
                    }
                }

                #endregion

                #region CAMPO 04 TIPO DE DOCUMENTO
                // Campo 04 - Verifica se o campo é obrigatório
                if (registro[3].Trim().Equals(""))
                {
                    addErro(_nLine,
                        string.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5200, "TIP_DOC"), Constantes.Reg5200,
                        "TIP_DOC");
                }
                else
                {
                    // Campo 04 - Verifica o tamanho do campo
                    if (registro[3].Length != 2)
                    {
                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5200, "TIP_DOC"), Constantes.Reg5200,
                            "TIP_DOC");
                    }
                    else
                    {
                        // Campo 04 - Verifica a tabela documentos fiscais

                        if (!pesquisarDocumentosFiscaisICMS(registro[3]))
                        {
                            // The code must be found by pesquisarDocumentosFiscaisICMS. The same
                            // raw value decides further down whether an access key is required.
                            addErro(_nLine,
                                string.Format(Constantes.VALIDACAOCAMPO,
                                    _nLine, Constantes.Reg5200, "TIP_DOC"), Constantes.Reg5200,
                                "TIP_DOC");
                        }
                    }
                }
                #endregion

                #region CAMPO 05 SÉRIE
                // SER is optional. When present it must be exactly three characters, and its
                // content is not checked.
                if (!registro[4].Trim().Equals(""))
                {
                    if (registro[4].Length != 3)
                    {
                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5200, "SER"), Constantes.Reg5200,
                            "SER");
                    }
                }

                #endregion

                #region CAMPO 06 NÚMERO DA NOTA FISCAL
                //Campo 06 - Verifica se o campo é obrigatório
                if (registro[5].Trim().Equals(""))
                {
                    addErro(_nLine,
                        string.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5200, "NUM_DOC"), Constantes.Reg5200,
                        "NUM_DOC");
                }
                else
                {
                    // Campo 06 - Verifica o tamanho do campo
                    if (registro[5].Length > 18)
                    {
                        // Up to 18 characters are allowed, after which validarNumero decides
                        // whether the content is numeric; its error text names the expected type.
                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5200, "NUM_DOC"), Constantes.Reg5200,
                            "NUM_DOC");
                    }
                    else
                    {
                        // Campo 06 - Verifica  o número da nota fiscal
                        if (!validarNumero(registro[5]))
                        {
                            addErro(_nLine,
                                string.Format(Constantes.VALIDACAOTIPOCAMPO,
                                    _nLine, Constantes.Reg5200, "NUM_DOC", "Numérico"), Constantes.Reg5200,
                                "NUM_DOC");
                        }
                    }
                }
                #endregion

                #region CAMPO 07 CÓDIGO DO PARTICIPANTE REMETENTE

                // Campo 07 - Verifica se o campo numérico é obrigatório
                if (registro[6].Trim().Equals(""))
                {
                    addErro(_nLine,
                        string.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5200, "COD_REMETENTE"), Constantes.Reg5200,
                        "COD_REMETENTE");
                }
                else
                {
                    // Campo 07 - Verifica se o campo contém apenas caracteres numéricos
                    if (!validarNumero(registro[6]))
                    {
                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5200, "COD_REMETENTE"), Constantes.Reg5200,
                            "COD_REMETENTE");
                    }
                    else if ((from p in _listaRegistroCentoCinquenta where (p.Split(Constantes.Pipe).Length > 1 && p.Split(Constantes.Pipe)[1].ToString().Equals(registro[6])) select p).Count() == 0)
                    {
                        // The participant must equal field 02 (index 1) of some 0150 line. The
                        // match is exact with no trimming, so "123" does not match " 123", and
                        // lines with a single piece are skipped.
                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                _nLine, Constantes.Reg5200, "COD_REMETENTE", "Código do Remetente não informado no registro 0150, campo 02."), Constantes.Reg5200,
                            "COD_REMETENTE");
                    }
                }

                #endregion

                #region CAMPO 08 DATA DE ENTRADA
                // Campo 08 - Verifica se o campo é obrigatório
                if (registro[7].Trim().Equals(""))
                {
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5200, "DT_E"), Constantes.Reg5200,
                        "DT_E");
                }
                else
                {
                    // Campo 08 - Verifica o tamanho do campo
                    if (registro[7].Length != 8)
                    {
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5200, "DT_E"), Constantes.Reg5200,
                            "DT_E");
                    }
                    else
                    {
                        // Campo 08 - Verifica se a data está no formado DDMMYYYY
                        if (!validarDataDDMMYYYY(registro[7]))
                        {
                            addErro(_nLine,
                                String.Format(Constantes.VALIDACAOCAMPO,
                                    _nLine, Constantes.Reg5200, "DT_E"), Constantes.Reg5200,
                                "DT_E");
                        }
                        else
                        {
                            // Reached only with a valid DT_E, which is rebuilt by position in the
                            // same way as DT_EMISSAO.
                            DateTime dtEntrada = new DateTime(Convert.ToInt32(registro[7].Substring(4, 4)), Convert.ToInt32(registro[7].Substring(2, 2)), Convert.ToInt32(registro[7].Substring(0, 2)));
                            // MinValue is kept when DT_EMISSAO is invalid. In that case the
                            // comparison below cannot fail, so no second error is raised about an
                            // emission date that was already reported.
                            DateTime dtEmissao = DateTime.MinValue;
                            if (validarDataDDMMYYYY(registro[2]))
                            {
                                dtEmissao = new DateTime(Convert.ToInt32(registro[2].Substring(4, 4)), Convert.ToInt32(registro[2].Substring(2, 2)), Convert.ToInt32(registro[2].Substring(0, 2)));
                            }
                            // Full dates are compared, including the day. Entry 10062024 against
                            // emission 12062024 raises an error, while the same day passes.
                            if (DateTime.Compare(dtEntrada, dtEmissao) < 0)
                            {
                                addErro(_nLine,
                                   String.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                       _nLine, Constantes.Reg5200, "DT_E",
                                       "Data de Entrada não pode ser inferior a Data de Emissão."), Constantes.Reg5200,
                                   "DT_E");
                            }

                            // The period is read again here because this branch does not depend on
                            // the DT_EMISSAO branch having reached its own read.
                            String[] reg0000Split = Registro0000.Split(Constantes.Pipe);

                            Periodo0000 = reg0000Split[4];

                            DateTime dtPeriodo = DateTime.MinValue;

                            if (validarDataMMYYYY(Periodo0000))
                            {
                                dtPeriodo = new DateTime(int.Parse(Periodo0000.Substring(2, 4)), int.Parse(Periodo0000.Substring(0, 2)), 1);

                                DateTime dtMesEntrada = DateTime.MinValue;

                                if (validarDataDDMMYYYY(registro[7]))
                                {
                                    // The entry date is reduced to the first day of its month, so
                                    // that, like the period, only month and year are compared.
                                    dtMesEntrada = new DateTime(int.Parse(registro[7].Substring(4, 4)), int.Parse(registro[7].Substring(2, 2)), 1);
                                }
                                // The rule depends on IND_EXT as written. If it is neither "0" nor
                                // "1", which was already reported above, no entry-month rule
                                // applies.
                                if (!String.IsNullOrEmpty(registro[1]))
                                {
                                    if (registro[1] == "0")
                                    {
                                        // With IND_EXT "0" the entry month must equal the period
                                        // month. For period 062024, any entry in June 2024 passes,
                                        // while 31052024 or 01072024 raise an error.
                                        if (dtMesEntrada.CompareTo(dtPeriodo) != 0)
                                        {

                                            addErro(_nLine,
                                                      String.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                                           _nLine, Constantes.Reg5200, "DT_E", "Data de Entrada informada no registro 08 deve ser igual ao período de referência informado no Registro 0000, Campo 05."), Constantes.Reg5200,
                                                       "DT_E");
                                        }
                                    }
                                    else if (registro[1] == "1")
                                    {
                                        // With IND_EXT "1" the entry month must be before the
                                        // period. For period 062024, 31052024 passes but 01062024
                                        // is rejected, because DateTime.CompareTo returns 0 there,
                                        // not -1.
                                        if (dtMesEntrada.CompareTo(dtPeriodo) != -1)
                                        {
                                            addErro(_nLine,
                                                      String.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                                           _nLine, Constantes.Reg5200, "DT_E", "Data de Entrada informada no registro 08 deve ser menor ao período de referência informado no Registro 0000, Campo 05."), Constantes.Reg5200,
                                                       "DT_E");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region CAMPO 9 VALOR DO DOCUMENTO
                // Campo 09 - Verifica se o campo numérico é obrigatório
                if (registro[8].Trim().Equals(""))
                {
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5200, "VL_DOC"), Constantes.Reg5200,
                        "VL_DOC");
                }
                else
                {
                    // Campo 09 - Verifica se o campo valor contábil é decimal
                    if (!validarDecimal(registro[8].Trim()))
                    {
                        // VL_DOC is trimmed before validarDecimal, unlike VL_BC_ICMS and VL_ICMS
                        // below, which are passed exactly as read.
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5200, "VL_DOC"), Constantes.Reg5200,
                            "VL_DOC");
                    }
                }
                #endregion

                #region CAMPO 10 BASE DE CALCULO ICMS
                // Campo 10 - Verifica se o campo numérico é obrigatório
                if (registro[9].Trim().Equals(""))
                {
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5200, "VL_BC_ICMS"), Constantes.Reg5200,
                        "VL_BC_ICMS");
                }
                else
                {
                    // Campo 10 - Verifica se o campo base de cálculo é decimal
                    if (!validarDecimal(registro[9]))
                    {
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5200, "VL_BC_ICMS"), Constantes.Reg5200,
                            "VL_BC_ICMS");
                    }
                }
                #endregion

                #region CAMPO 11 VALOR DO ICMS

                // Campo 11 - Verifica se o campo numérico é obrigatório
                if (registro[10].Trim().Equals(""))
                {
                    addErro(_nLine,
                        String.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                            _nLine, Constantes.Reg5200, "VL_ICMS"), Constantes.Reg5200,
                        "VL_ICMS");
                }
                else
                {
                    // Campo 11 - Verifica se o campo valor do ICMS é decimal
                    if (!validarDecimal(registro[10]))
                    {
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5200, "VL_ICMS"), Constantes.Reg5200,
                            "VL_ICMS");
                    }
                }
                #endregion

                #region CAMPO 12 CHAVE DE ACESSO
                // Types "31" and "32" are compared exactly as read, without trimming. For them an
                // access key is required; for every other type the key must be empty.
                if (registro[3].Equals("31") || registro[3].Equals("32"))
                {
                    // IsNullOrEmpty treats a key made only of spaces as present, so such a key
                    // goes on to the 44-character length test.
                    if (string.IsNullOrEmpty(registro[11]))
                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOOBRIGATORIEDADE,
                                _nLine, Constantes.Reg5200, "CHAVE_ACESSO"), Constantes.Reg5200,
                            "CHAVE_ACESSO");
                    else if (registro[11].Length != 44)
                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOTAMANHOCAMPO,
                                _nLine, Constantes.Reg5200, "CHAVE_ACESSO"), Constantes.Reg5200,
                            "CHAVE_ACESSO");
                    else if (!validarChaveAcesso(registro[11]))
                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOCAMPO,
                                _nLine, Constantes.Reg5200, "CHAVE_ACESSO"), Constantes.Reg5200,
                            "CHAVE_ACESSO");
                    else
                    {
                        // Counts lines in the combined list whose index 11 equals this key,
                        // skipping lines with 11 or fewer pieces. One match is tolerated and only
                        // two or more are reported, so a key that occurs once passes.
                        if((from p in _listaRegistroDuzentosQuatrocentosSeiscentos where (p.Split(Constantes.Pipe).Length > 11 && p.Split(Constantes.Pipe)[11].ToString().Equals(registro[11])) select p).Count() > 1)
                        {
                            addErro(_nLine,
                                String.Format(Constantes.VALIDACAOCAMPODUPLICADO,
                                    _nLine, Constantes.Reg5200, "Chave Acesso"), Constantes.Reg5200,
                                "Chave Acesso");
                        }
                        
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(registro[11]))
                    {

                        addErro(_nLine,
                            string.Format(Constantes.VALIDACAOCAMPODESCRICAO,
                                _nLine, Constantes.Reg5200, "CHAVE_ACESSO", "Campo não deve ser preenchido quando Tipo de Documento for diferente de 31 ou 32."), Constantes.Reg5200,
                            "CHAVE_ACESSO");
                    }
                }
                #endregion

                #region UNICIDADE SER + NUM_DOC + COD_REMETENTE
                // For types other than 31 and 32, the combination of SER, NUM_DOC and
                // COD_REMETENTE must not repeat.
                if (!registro[3].Equals("31") && !registro[3].Equals("32"))
                {
                    // Compares indexes 4, 5 and 6 of each list line, trimmed on both sides,
                    // against this line's same fields, skipping lines with 6 or fewer pieces. As
                    // with the key, two matches are needed: SER 001, NUM_DOC 15 and participant
                    // 123 appearing twice raises an error, while appearing once passes.
                    if ((from p in _listaRegistroDuzentosQuatrocentosSeiscentos where (p.Split(Constantes.Pipe).Length > 6 && p.Split(Constantes.Pipe)[4].ToString().Trim().Equals(registro[4].Trim()) && p.Split(Constantes.Pipe)[5].ToString().Trim().Equals(registro[5].Trim()) && p.Split(Constantes.Pipe)[6].ToString().Trim().Equals(registro[6].Trim())) select p).Count() > 1)
                    {
                        addErro(_nLine,
                            String.Format(Constantes.VALIDACAOCAMPODUPLICADO,
                                _nLine, Constantes.Reg5200, "Ser/Num_Doc/Cod_Remetente."), Constantes.Reg5200,
                            "SER, NUM_DOC e COD_REMETENTE");
                    }
                }
                #endregion
            }
        }
    }
}
