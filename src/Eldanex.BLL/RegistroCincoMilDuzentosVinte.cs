/*
 * Validates one pipe-delimited line of the register whose errors are tagged
 * GlobalFields.TDReg5220. It checks six data fields in turn (CFOP, COD_MERC, QTDE_ENT, V_ENT,
 * V_BC_ICMS, ALIQ_ICMS) and reports each problem through the inherited addErro rather than
 * stopping at the first, so one line can yield several errors. Cross-record rules depend on state
 * supplied from outside: the constructor takes the register 0300 lines used to look up the
 * merchandise code. The caller must set Registro5200 before validating a line whose CFOP is 1604.
 * CFOP 1604 switches several fields to fixed values: an empty goods code and quantity, and "0,00"
 * for the three amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldanex.DbComum;

namespace Eldanex.BLL
{
    public class RegistroCincoMilDuzentosVinte : BaseRegistro, IValidaRegistro
    {
        #region Campos
        /// <summary>
        /// Raw register 0300 lines; only field index 1 of each is read, as a merchandise code that
        /// COD_MERC must match.
        /// </summary>
        private List<string> _listaRegistroTrezentos;

        #endregion

        #region Propriedades
        private string registro5200;
        /// <summary>
        /// Raw 5200 line, read only when a well-formed CFOP equals 1604; its field index 3
        /// (TIP_DOC) must then be "31". Calling Split on a null value throws, so this must be set
        /// before such a line is validated.
        /// </summary>
        public string Registro5200
        {
            get { return registro5200; }
            set { registro5200 = value; }
        }

        #endregion

        #region Construtores
        /// <summary>
        /// The list is kept by reference, so lines added to it later are seen by later lookups.
        /// </summary>
        public RegistroCincoMilDuzentosVinte(List<string> listaRegistroTrezentos)
        {
            _listaRegistroTrezentos = listaRegistroTrezentos;
        }
        #endregion

        public bool Consistido { get; set; }

        /// <summary>
        /// Splitting on '|' must give exactly seven parts: index 0 is not examined and indexes 1 to
        /// 6 are the fields. A wrong count reports a single error and skips every field check.
        /// </summary>
        public void ValidaRegistro(string _line, int _nLine)
        {
            var registro = _line.Split('|');

            if (registro.Length != 7)
                addErro(_nLine, string.Format(VALIDACAONUMEROCAMPOS, _nLine, GlobalFields.TDReg5220), GlobalFields.TDReg5220, null);
            else
            {
                // CFOP checks run in order: required, numeric, four characters, first digit 1, 2
                // or 3. Only the first failure is reported; for example "5102" passes the first
                // three checks and fails the first-digit rule.
                if (registro[1].Trim().Equals(""))
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5220, "CFOP"), GlobalFields.TDReg5220, "CFOP");
                else if (!validarNumero(registro[1]))
                    addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5220, "CFOP"), GlobalFields.TDReg5220, "CFOP");
                else
                    if (registro[1].Length != 4)
                    addErro(_nLine, string.Format(VALIDACAOTAMANHOCAMPO, _nLine, GlobalFields.TDReg5220, "CFOP"), GlobalFields.TDReg5220, "CFOP");
                else
                        if (registro[1].Substring(0, 1) != "1" && registro[1].Substring(0, 1) != "2" && registro[1].Substring(0, 1) != "3")
                        addErro(_nLine,
                        string.Format(VALIDACAOCAMPODESCRICAO,
                                      _nLine,
                                      GlobalFields.TDReg5220,
                                      "CFOP",
                                      "Campo de entrada deve ter o primeiro dígito com valor 1, 2 ou 3.")
                                      , GlobalFields.TDReg5220, "CFOP");
                    else
                    {
                        // Only a CFOP that passed every check above reaches this cross-check
                        // against the stored 5200 line's TIP_DOC.
                        if (registro[1] == "1604")
                        {
                            if (Registro5200.Split('|')[3] != "31")
                            {
                                addErro(_nLine,
                                    string.Format(VALIDACAOCAMPODESCRICAO,
                                                  _nLine,
                                                  GlobalFields.TDReg5220,
                                                  "CFOP",
                                                  "Para registro de apropriação de créditos de bens do ativo imobilizado (CFOP 1.604), declarar no campo 04 (TIP_DOC) do registro 5200 o código chave 31.")
                                                  , GlobalFields.TDReg5220, "CFOP");
                            }
                        }
                    }
                // This test uses the raw CFOP whether or not it passed the checks above. For 1604,
                // COD_MERC must be literally empty; there is no Trim here, so even a single space
                // is reported.
                if (registro[1] == "1604")
                {
                    if (registro[2] != "")
                        addErro(_nLine,
                        string.Format(VALIDACAOCAMPODESCRICAO,
                                      _nLine,
                                      GlobalFields.TDReg5220,
                                      "COD_MERC",
                                      "Para registro de apropriação de créditos de bens do ativo imobilizado (CFOP 1.604), o campo 03 (COD_MERC) não deve ser informado.")
                                      , GlobalFields.TDReg5220, "COD_MERC");
                }
                else
                {
                    if (registro[1] != "1604")
                    {
                        // Other CFOPs need a numeric COD_MERC that appears as field index 1 of
                        // some 0300 line. The Length > 1 guard skips 0300 lines without a pipe,
                        // which would otherwise make index 1 throw.
                        if (registro[2].Trim() == "")
                            addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5220, "COD_MERC"), GlobalFields.TDReg5220, "COD_MERC");
                        else if (!validarNumero(registro[2]))
                            addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5220, "COD_MERC"), GlobalFields.TDReg5220, "COD_MERC");
                        else
                            if (_listaRegistroTrezentos.Count(p => p.Split('|').Length > 1 && p.Split('|')[1].ToString().Equals(registro[2])) == 0)
                            addErro(_nLine,
                            string.Format(VALIDACAOCAMPODESCRICAO,
                                          _nLine,
                                          GlobalFields.TDReg5220,
                                          "COD_MERC",
                                          "Código da Mercadoria não informado no registro 0300, campo 02")
                                          , GlobalFields.TDReg5220, "COD_MERC");
                    }
                }
                // CFOPs for which no quantity applies; for them QTDE_ENT must be exactly empty,
                // untrimmed. For every other CFOP the field goes straight to validarDecimal with
                // no separate required check.
                List<string> _CFOPNaoCalcula = new List<string> { "1306", "1356", "2306", "2356", "3356", "1604" };
                if (_CFOPNaoCalcula.Contains(registro[1]))
                {
                    if (registro[3] != "")
                    {
                        addErro(_nLine,
                                string.Format(VALIDACAOCAMPODESCRICAO,
                                              _nLine,
                                              GlobalFields.TDReg5220,
                                              "QTDE_ENT",
                                              "Para códigos de CFOP 1.306, 1.356, 1.604, 2.306, 2.356 e 3.356 o campo 04 (QTDE_ENT) não deve ser informado.")
                                              , GlobalFields.TDReg5220, "QTDE_ENT");
                    }

                }
                else
                {
                    if (!validarDecimal(registro[3]))
                        addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5220, "QTDE_ENT"), GlobalFields.TDReg5220, "QTDE_ENT");
                }

                // V_ENT is checked as required, then decimal, then, under CFOP 1604, as exactly
                // "0,00". That last test is a string comparison, so "0" or "0,0" is reported even
                // though it is numerically zero.
                if (registro[4].Trim() == "")
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5220, "V_ENT"), GlobalFields.TDReg5220, "V_ENT");
                else
                    if (!validarDecimal(registro[4]))
                        addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5220, "V_ENT"), GlobalFields.TDReg5220, "V_ENT");
                else
                        if (registro[1] == "1604" && registro[4] != "0,00")
                        addErro(_nLine,
                        string.Format(VALIDACAOCAMPODESCRICAO,
                                      _nLine,
                                      GlobalFields.TDReg5220,
                                      "V_ENT",
                                      "Para código de CFOP 1.604 o campo 05 (V_ENT) deve ser informado com 0,00.")
                                      , GlobalFields.TDReg5220, "V_ENT");

                // Same three-step chain as V_ENT, applied to the ICMS base.
                if (registro[5].Trim() == "")
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5220, "V_BC_ICMS"), GlobalFields.TDReg5220, "V_BC_ICMS");
                else
                    if (!validarDecimal(registro[5]))
                        addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5220, "V_BC_ICMS"), GlobalFields.TDReg5220, "V_BC_ICMS");
                else
                        if (registro[1] == "1604" && registro[5] != "0,00")
                        addErro(_nLine,
                        string.Format(VALIDACAOCAMPODESCRICAO,
                                      _nLine,
                                      GlobalFields.TDReg5220,
                                      "V_BC_ICMS",
                                      "Para código de CFOP 1.604 o campo 06 (V_BC_ICMS) deve ser informado com 0,00.")
                                      , GlobalFields.TDReg5220, "V_BC_ICMS");

                // ALIQ_ICMS adds a ceiling after the 1604 rule: for other CFOPs the text is parsed
                // with decimal.Parse and must not exceed 25. The comparison is strict, so 25
                // itself passes and anything above it is reported. Parsing only happens after
                // validarDecimal has accepted the text.
                if (registro[6].Trim() == "")
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TDReg5220, "ALIQ_ICMS"), GlobalFields.TDReg5220, "ALIQ_ICMS");
                else
                    if (!validarDecimal(registro[6]))
                        addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TDReg5220, "ALIQ_ICMS"), GlobalFields.TDReg5220, "ALIQ_ICMS");
                else
                        if (registro[1] == "1604" && registro[6] != "0,00")
                        addErro(_nLine,
                        string.Format(VALIDACAOCAMPODESCRICAO,
                                      _nLine,
                                      GlobalFields.TDReg5220,
                                      "ALIQ_ICMS",
                                      "Para código de CFOP 1.604 o campo 07 (ALIQ_ICMS) deve ser informado com 0,00.")
                                      , GlobalFields.TDReg5220, "ALIQ_ICMS");
                else
                            if (decimal.Parse(registro[6]) > 25)
                            addErro(_nLine,
                            string.Format(VALIDACAOCAMPODESCRICAO,
                                          _nLine,
                                          GlobalFields.TDReg5220,
                                          "ALIQ_ICMS",
                                          "Alíquota do ICMS não pode ser superior a 25,00%.")
                                          , GlobalFields.TDReg5220, "ALIQ_ICMS");

            }
        }
    }
}
