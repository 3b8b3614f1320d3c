/*
 * Validates one pipe-delimited line of the register tagged GlobalFields.TDReg5400: dates, document
 * type, series, number, recipient, amounts and access key. Each failure is recorded through
 * addErro, so one line may yield several errors. Before validation the caller must set
 * Registro0000, whose field index 4 holds the MMYYYY period that both dates are compared against.
 * The constructor receives the lines of registers 0150, 5200 and 5400. The 0150 lines supply valid
 * recipient codes, while the 5200 and 5400 lines are scanned for repeated access keys or repeated
 * series/number/recipient triples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldanex.DbComum;

namespace Eldanex.BLL
{
    public class RegistroCincoMilQuatrocentos : BaseRegistro, IValidaRegistro
    {
        #region Campos
        /// <summary>
        /// Raw 0150 lines; field index 1 of each is a recipient code that COD_DESTINATARIO must
        /// match.
        /// </summary>
        private List<string> _listaRegistroCentoCinquenta;
        /// <summary>
        /// Raw 5200 lines; the duplicate checks read index 11 as the access key and indexes 4, 5
        /// and 6 as series, number and code.
        /// </summary>
        private List<string> _listaRegistroCincoMilDuzentos;
        /// <summary>
        /// Raw 5400 lines, read at index 10 for the access key and at indexes 3, 4 and 5 for
        /// series, number and recipient, the same positions this class validates.
        /// </summary>
        private List<string> _listaRegistroCincoMilQuatrocentos;
        /// <summary>
        /// Scratch values holding the first day of the 0000 period month and of a date month from
        /// the current line. Both are overwritten on each use and carry nothing meaningful between
        /// calls.
        /// </summary>
        private DateTime periodoReg0000;
        private DateTime dtReg5400;
        #endregion
        #region Propriedades

        private string registro0000;
        /// <summary>
        /// Raw 0000 line, split again for each date check. When a date is valid, index 4 is read
        /// without a length check, so the line must then have at least five fields, and a null
        /// value throws.
        /// </summary>
        public string Registro0000
        {
            get { return registro0000; }
            set { registro0000 = value; }
        }

        #endregion
        #region Construtores
        public RegistroCincoMilQuatrocentos(List<string> listaRegistroCentoCinquenta, List<string> listaRegistroCincoMilDuzentos, List<string> listaRegistroCincoMilQuatrocentos)
        {
            _listaRegistroCentoCinquenta = listaRegistroCentoCinquenta;
            _listaRegistroCincoMilDuzentos = listaRegistroCincoMilDuzentos;
            _listaRegistroCincoMilQuatrocentos = listaRegistroCincoMilQuatrocentos;
        }
        #endregion

        public bool Consistido { get; set; }

        /// <summary>
        /// Exactly eleven parts are required: index 0 is unchecked and the fields sit at 1 to 10.
        /// Any other count reports one error and skips all field checks.
        /// </summary>
        public void ValidaRegistro(string _line, int _nLine)
        {

            var registro = _line.Split('|');

            if (registro.Length != 11)
                addErro(_nLine, string.Format(VALIDACAONUMEROCAMPOS, _nLine, GlobalFields.TDReg5400), GlobalFields.TDReg5400, null);
            else
            {
                if (registro[1].Trim().Equals(""))
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5400, "DT_EMISSAO"), GlobalFields.TDReg5400, "DT_EMISSAO");
                else
                    if (registro[1].Length != 8)
                        addErro(_nLine, string.Format(VALIDACAOTAMANHOCAMPO, _nLine, GlobalFields.TDReg5400, "DT_EMISSAO"), GlobalFields.TDReg5400, "DT_EMISSAO");
                    else
                    {
                        if (!validarDataDDMMYYYY(registro[1]))
                            addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5400, "DT_EMISSAO"), GlobalFields.TDReg5400, "DT_EMISSAO");
                        else
                        {
                            // Only month and year are compared, with both dates pinned to day 1.
                            // For example, period "032023" gives 1 Mar 2023 and emission
                            // "15042023" gives 1 Apr 2023; that is later, so an error is raised,
                            // while "31032023" compares equal and passes. An empty or invalid
                            // period skips this check silently.
                            var reg0000Split = Registro0000.Split('|');
                            if (!String.IsNullOrEmpty(reg0000Split[4]))
                               if (validarDataMMYYYY(reg0000Split[4]))
                               {
                                   periodoReg0000 = new DateTime(int.Parse(reg0000Split[4].Substring(2, 4)), int.Parse(reg0000Split[4].Substring(0, 2)), 1);
                                   dtReg5400 = new DateTime(int.Parse(registro[1].Substring(4, 4)), int.Parse(registro[1].Substring(2, 2)), 1);

                                   if (DateTime.Compare(dtReg5400, periodoReg0000) > 0)
                                       addErro(_nLine,
                                        string.Format(VALIDACAOCAMPODESCRICAO,
                                                      _nLine,
                                                      GlobalFields.TDReg5400,
                                                      "DT_EMISSAO",
                                                      "Não é permitido nesse campo data de emissão cuja mês/ano seja superior ao período informado no registro 0000, Campo 05.")
                                                      , GlobalFields.TDReg5400, "DT_EMISSAO");
                              }
                        }

                    }

                // TIP_DOC must be two characters and found by pesquisarDocumentosFiscaisICMS. Its
                // raw value later selects between the access-key rule and the triple-duplicate
                // rule.
                if (registro[2].Trim().Equals(""))
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5400, "TIP_DOC"), GlobalFields.TDReg5400, "TIP_DOC");
                else
                    if (registro[2].Length != 2)
                        addErro(_nLine, string.Format(VALIDACAOTAMANHOCAMPO, _nLine, GlobalFields.TDReg5400, "TIP_DOC"), GlobalFields.TDReg5400, "TIP_DOC");
                    else
                    {
                        if (!pesquisarDocumentosFiscaisICMS(registro[2]))
                            addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5400, "TIP_DOC"), GlobalFields.TDReg5400, "TIP_DOC");
                    }
                // SER is optional: a blank value passes, but any other value must be exactly three
                // characters long, counted without trimming.
                if (!registro[3].Trim().Equals(""))
                {
                    if (registro[3].Length != 3)
                    {
                        addErro(_nLine, string.Format(VALIDACAOTAMANHOCAMPO, _nLine, GlobalFields.TDReg5400, "SER"), GlobalFields.TDReg5400, "SER");
                    }
                }
                
                // NUM_DOC uses IsNullOrEmpty rather than Trim, so whitespace is not treated as
                // missing; it falls through to the length check (at most 18 characters) and the
                // numeric check.
                if (String.IsNullOrEmpty(registro[4]))
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5400, "NUM_DOC"), GlobalFields.TDReg5400, "NUM_DOC");
                else
                    if (registro[4].Length > 18)
                        addErro(_nLine, string.Format(VALIDACAOTAMANHOCAMPO, _nLine, GlobalFields.TDReg5400, "NUM_DOC"), GlobalFields.TDReg5400, "NUM_DOC");
                    else
                    {
                        if (!validarNumero(registro[4]))
                            addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5400, "NUM_DOC"), GlobalFields.TDReg5400, "NUM_DOC");
                    }

                // The recipient code must be numeric and must appear as field index 1 of some 0150
                // line; lines without a pipe are skipped by the Length guard.
                if (registro[5].Trim().Equals("")) 
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5400, "COD_DESTINATARIO"), GlobalFields.TDReg5400, "COD_DESTINATARIO");
                else
                {
                    if (!validarNumero(registro[5]))
                        addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5400, "COD_DESTINATARIO"), GlobalFields.TDReg5400, "COD_DESTINATARIO");
                    else
                        if (_listaRegistroCentoCinquenta.Count(p => p.Split('|').Length > 1 && p.Split('|')[1].ToString().Equals(registro[5])) == 0)
                            addErro(_nLine, string.Format(VALIDACAOCAMPODESCRICAO, _nLine, GlobalFields.TDReg5400, "COD_DESTINATARIO", "Código do Destinatário não informado no registro 0150, campo 02.")
                            , GlobalFields.TDReg5400, "COD_DESTINATARIO");
                }
                // DT_S repeats the emission-date checks, including the month/year ceiling against
                // the 0000 period, and then adds an ordering rule against DT_EMISSAO.
                if (registro[6].Trim().Equals(""))
                {
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5400, "DT_S"), GlobalFields.TDReg5400, "DT_S");
                }
                else if (registro[6].Length != 8)
                {                    
                    addErro(_nLine, string.Format(VALIDACAOTAMANHOCAMPO, _nLine, GlobalFields.TDReg5400, "DT_S"), GlobalFields.TDReg5400, "DT_S");
                }
                else
                    if (!validarDataDDMMYYYY(registro[6]))
                    {
                        addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5400, "DT_S"), GlobalFields.TDReg5400, "DT_S");
                    }
                    else
                    {

                        var reg0000Split = Registro0000.Split('|');
                        if (!String.IsNullOrEmpty(reg0000Split[4]))
                            if (validarDataMMYYYY(reg0000Split[4]))
                            {
                                periodoReg0000 = new DateTime(int.Parse(reg0000Split[4].Substring(2, 4)), int.Parse(reg0000Split[4].Substring(0, 2)), 1);
                                dtReg5400 = new DateTime(int.Parse(registro[6].Substring(4, 4)), int.Parse(registro[6].Substring(2, 2)), 1);

                                if (DateTime.Compare(dtReg5400, periodoReg0000) > 0)
                                    addErro(_nLine,
                                     string.Format(VALIDACAOCAMPODESCRICAO,
                                                   _nLine,
                                                   GlobalFields.TDReg5400,
                                                   "DT_S",
                                                   "Não é permitido nesse campo data de emissão cuja mês/ano seja superior ao período informado no registro 0000, Campo 05.")
                                                   , GlobalFields.TDReg5400, "DT_S");
                            }
                        // Full dates are compared here, day included: emission "10032023" with
                        // exit "09032023" is reported, while equal dates pass. This check runs
                        // only when DT_EMISSAO is non-empty and a valid date.
                        if (!String.IsNullOrEmpty(registro[1]))
                        {
                            if (validarDataDDMMYYYY(registro[1]))
                            {
                                DateTime dtSaida = new DateTime(int.Parse(registro[6].Substring(4, 4)), int.Parse(registro[6].Substring(2, 2)), int.Parse(registro[6].Substring(0, 2)));
                                DateTime dtEmissao = new DateTime(int.Parse(registro[1].Substring(4, 4)), int.Parse(registro[1].Substring(2, 2)), int.Parse(registro[1].Substring(0, 2)));
                                if (DateTime.Compare(dtSaida, dtEmissao) < 0)
                                    addErro(_nLine,
                                    string.Format(VALIDACAOCAMPODESCRICAO,
                                                  _nLine,
                                                  GlobalFields.TDReg5400,
                                                  "DT_S",
                                                  "Não é permitido nesse campo que a data de saída seja inferior à data de emissão.")
                                                  , GlobalFields.TDReg5400, "DT_S");
                            }
                        }

                    }
                // VL_DOC treats only an empty string as missing; any other text goes to
                // validarDecimal.
                if (String.IsNullOrEmpty(registro[7]))
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5400, "VL_DOC"), GlobalFields.TDReg5400, "VL_DOC");
                else
                    if (!validarDecimal(registro[7]))
                        addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5400, "VL_DOC"), GlobalFields.TDReg5400, "VL_DOC");

                // The empty check and the decimal check on VL_BC_ICMS are independent rather than
                // chained, so the decimal check also runs on a blank value. Field index 9 gets
                // only the decimal check.
                if (registro[8].Trim().Equals(""))
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5400, "VL_BC_ICMS"), GlobalFields.TDReg5400, "VL_BC_ICMS");
    
                if (!validarDecimal(registro[8]))
                    addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5400, "VL_BC_ICMS"), GlobalFields.TDReg5400, "VL_BC_ICMS");

                if (!validarDecimal(registro[9]))
                    addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5400, "Valor do ICMS"), GlobalFields.TDReg5400, "Valor do ICMS");

                // Document types 31 and 32 require a 44-character access key that passes
                // validarChaveAcesso. A key is reported as duplicated only when it appears more
                // than once among the 5200 lines or more than once among the 5400 lines. Each list
                // is counted separately, so one match in each list passes.
                if (registro[2].Equals("31") || registro[2].Equals("32"))
                {
                    if (string.IsNullOrWhiteSpace(registro[10]))
                        addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5400, "CHAVE_ACESSO"), GlobalFields.TDReg5400, "CHAVE_ACESSO");
                    else
                        if (registro[10].Length != 44)
                            addErro(_nLine, string.Format(VALIDACAOTAMANHOCAMPO, _nLine, GlobalFields.TDReg5400, "CHAVE_ACESSO"), GlobalFields.TDReg5400, "CHAVE_ACESSO");
                        else
                            if (!validarChaveAcesso(registro[10]))
                                addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5400, "CHAVE_ACESSO"), GlobalFields.TDReg5400, "CHAVE_ACESSO");
                            else
                                if (_listaRegistroCincoMilDuzentos.Count(p => p.Split('|').Length > 11 && p.Split('|')[11].ToString().Equals(registro[10])) > 1 ||
                                    _listaRegistroCincoMilQuatrocentos.Count(p => p.Split('|').Length > 10 && p.Split('|')[10].ToString().Equals(registro[10])) > 1)
                                    addErro(_nLine, string.Format(VALIDACAOCAMPODUPLICADO, _nLine, GlobalFields.TDReg5400, "CHAVE_ACESSO"), GlobalFields.TDReg5400, "CHAVE_ACESSO");
                }
                else
                {
                    // For other types the key must be empty; because this uses IsNullOrEmpty, a
                    // key of only spaces is also reported.
                    if (!String.IsNullOrEmpty(registro[10]))                      
                        addErro(_nLine,
                        string.Format(VALIDACAOCAMPODESCRICAO,
                                      _nLine,
                                      GlobalFields.TDReg5400,
                                      "CHAVE_ACESSO",
                                      "Campo não deve ser preenchido quando Tipo de Documento for diferente de 31 ou 32.")
                                      , GlobalFields.TDReg5400, "CHAVE_ACESSO");

                    // Duplicates for documents without a key are matched on trimmed series, number
                    // and recipient. As with the key, each list is counted separately and only
                    // more than one match in the same list is reported.
                    if (registro[2].Trim() != "31" && registro[2].Trim() != "32")
                        if (_listaRegistroCincoMilDuzentos.Count(p => p.Split('|').Length > 6 && p.Split('|')[4].ToString().Trim().Equals(registro[3].Trim()) && p.Split('|')[5].ToString().Trim().Equals(registro[4].Trim()) && p.Split('|')[6].ToString().Trim().Equals(registro[5].Trim())) > 1 ||
                            _listaRegistroCincoMilQuatrocentos.Count(p => p.Split('|').Length > 5 && p.Split('|')[3].ToString().Trim().Equals(registro[3].Trim()) && p.Split('|')[4].ToString().Trim().Equals(registro[4].Trim()) && p.Split('|')[5].ToString().Trim().Equals(registro[5].Trim())) > 1)
                            addErro(_nLine, string.Format(VALIDACAOCAMPODUPLICADO, _nLine, GlobalFields.TDReg5400, "Ser/Num_Doc/Cod_Remetente."), GlobalFields.TDReg5400, "SER, NUM_DOC e COD_REMETENTE");

                }

            }

        }
    }
}
