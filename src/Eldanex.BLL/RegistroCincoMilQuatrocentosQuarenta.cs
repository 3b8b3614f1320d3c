/*
 * Checks a 5440 line that must split into exactly 8 pieces. Each field is validated on its own:
 * CFOP, COD_MERC, QTDE_SAI, VL_SAI, V_BC_ICMS, ALIQ_ICMS and V_ICMS. COD_MERC is also
 * cross-checked against the raw 0300 lines handed to the constructor, so the caller must collect
 * those lines before validating any 5440 line. The list is the only state shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO.Compression;
using Eldanex.Entity;

namespace Eldanex.BLL
{
    public class RegistroCincoMilQuatrocentosQuarenta : BaseRegistro, IValidaRegistro
    {
        /// <summary>
        /// Keeps a reference to the caller's list rather than a copy, so lines the caller adds
        /// later are seen by later validations. A null list would throw once a numeric COD_MERC
        /// reaches the lookup.
        /// </summary>
        public RegistroCincoMilQuatrocentosQuarenta(List<string> listaRegistroTrezentos)
        {
            _listaRegistroTrezentos = listaRegistroTrezentos;
        }

        private List<string> _listaRegistroTrezentos;

        public void ValidaRegistro(string _line, int _nLine)
        {

            string[] registro = _line.Split('|');

            if (!(registro.Length == 8))
                addErro(_nLine,
                        string.Format(VALIDACAONUMEROCAMPOS, _nLine, "5440", null),
                        "5440", null);
            else
            {
                //CFOP
                if (string.IsNullOrEmpty(registro[1]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5440", "CFOP"),
                        "5440", "CFOP");
                }
                else if (!(registro[1].Length == 4))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "5440", "CFOP"),
                        "5440", "CFOP");
                }
                else if (!(validarNumero(registro[1])))
                {
                    addErro(_nLine,
                             string.Format(VALIDACAOCAMPO, _nLine, "5440", "CFOP"),
                             "5440", "CFOP");
                }
                else
                {

                    // Substring(0, 1) is in range here because the length is already known to be
                    // 4.
                    if (registro[1].Substring(0, 1) != "5"
                        && registro[1].Substring(0, 1) != "6" &&
                        registro[1].Substring(0, 1) != "7")
                    {

                        addErro(_nLine,
                               string.Format(VALIDACAOCAMPODESCRICAO, _nLine, "5440", "CFOP",
                               "Campo de saída deve ter o primeiro dígito com valor 5, 6 ou 7."), "5440", "CFOP");

                    }
                }

                //COD_MERC
                if (string.IsNullOrEmpty(registro[2]))
                    addErro(_nLine,
                    string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5440", "COD_MERC"), "5440", "COD_MERC");
                else if (!validarNumero(registro[2]))
                    addErro(_nLine,
                    string.Format(VALIDACAOCAMPO, _nLine, "5440", "COD_MERC"), "5440", "COD_MERC");
                else
                {
                    // Scans every stored 0300 line, splits it, and compares its second piece
                    // (index 1) with COD_MERC using an exact, case-sensitive, untrimmed match.
                    // Lines without a pipe are skipped by the Length > 1 test. For example,
                    // "0300|123|..." matches "123" but not "0123". Each 5440 line scans the whole
                    // list.
                    if (_listaRegistroTrezentos.Count(p => p.Split('|').Length > 1 && p.Split('|')[1].ToString().Equals(registro[2])) == 0)
                    {
                        addErro(_nLine, string.Format(VALIDACAOCAMPODESCRICAO, _nLine, "5440", "COD_MERC", "Código da Mercadoria não informado no registro 0300, campo 02"), "5440", "COD_MERC");
                    }
                }

                //QTDE_SAI
                if (string.IsNullOrEmpty(registro[3]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5440", "QTDE_SAI"),
                        "5440", "QTDE_SAI");
                }
                else if (!validarDecimal(registro[3]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOCAMPO, _nLine, "5440", "QTDE_SAI"),
                        "5440", "QTDE_SAI");
                }

                //VL_SAI
                if (string.IsNullOrEmpty(registro[4]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5440", "VL_SAI"),
                        "5440", "VL_SAI");
                }
                else if (!validarDecimal(registro[4]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOCAMPO, _nLine, "5440", "VL_SAI"),
                        "5440", "VL_SAI");}

                //V_BC_ICMS
                if (string.IsNullOrEmpty(registro[5]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5440", "V_BC_ICMS"),
                        "5440", "V_BC_ICMS");
                }
                else if (!validarDecimal(registro[5]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOCAMPO, _nLine, "5440", "V_BC_ICMS"),
                        "5440", "V_BC_ICMS");}

                //ALIQ_ICMS
                if (string.IsNullOrEmpty(registro[6]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5440", "ALIQ_ICMS"),
                        "5440", "ALIQ_ICMS");
                }
                else if (!validarDecimal(registro[6]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOCAMPO, _nLine, "5440", "ALIQ_ICMS"),
                        "5440", "ALIQ_ICMS");
                }
                else if (decimal.Parse(registro[6]) > 25)
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOCAMPODESCRICAO, _nLine, "5440", "ALIQ_ICMS",
                        "Alíquota do ICMS não pode ser superior a 25,00%."), "5440", "ALIQ_ICMS");
                }

                //V_ICMS
                if (string.IsNullOrEmpty(registro[7]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5440", "V_ICMS"),
                        "5440", "V_ICMS");
                }
                else if (!validarDecimal(registro[7]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOCAMPO, _nLine, "5440", "V_ICMS"),
                        "5440", "V_ICMS");
                }

            }
        }
    }
}
