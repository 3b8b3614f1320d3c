/*
 * Checks the 0000 header line, which must split into exactly 8 pieces. The fields are the literal
 * PRODCRED, COD_VER via pesquisarVersaoLeiaute, COD_FIN via pesquisarFinalidadeArquivo, PERIODO as
 * MMYYYY no earlier than 01/2012, NOME, CNPJ via validarCNPJ, and IE via ValidarInscEstadualSP.
 * Each field runs its own blank, then length, then content chain, so one line can collect an error
 * for every field.
 */
using System;
using System.Security.Cryptography;
using System.IO.Compression;
using Eldanex.Entity;

namespace Eldanex.BLL
{
    public class RegistroZero : BaseRegistro, IValidaRegistro
    {
        public void ValidaRegistro(string _line, int _nLine)
        {

            string[] registro = _line.Split('|');

            if (!(registro.Length == 8))
                addErro(_nLine,
                        string.Format(VALIDACAONUMEROCAMPOS, _nLine, "0000"),
                        "0000", null);
            else
            {
                // PRODCRED
                if (registro[1].Trim().Equals(""))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0000", "PRODCRED"),
                               "0000", "PRODCRED");
                }
                else if (!registro[1].Length.Equals(8))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0000", "PRODCRED"),
                               "0000", "PRODCRED");
                }
                else if (!registro[1].Equals("PRODCRED"))
                {
                    addErro(_nLine,
                             string.Format(VALIDACAOCAMPO, _nLine, "0000", "PRODCRED"),
                             "0000", "PRODCRED");
                }

                // COD_VER

                if (registro[2].Trim().Equals(""))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0000", "COD-VER"),
                               "0000", "COD-VER");
                }
                
                else if (!registro[2].Length.Equals(2))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0000", "COD-VER"),
                               "0000", "COD-VER");
                }
                
                else if (!pesquisarVersaoLeiaute(registro[2]).Equals(true))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOCAMPO, _nLine, "0000", "COD-VER"),
                             "0000", "COD-VER");
                }

                //COD_FIN

                if (registro[3].Trim().Equals(""))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0000", "COD_FIN"),
                               "0000", "COD_FIN");
                }
                else if (!registro[3].Length.Equals(2))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0000", "COD_FIN"),
                               "0000", "COD_FIN");
                }
                else if (pesquisarFinalidadeArquivo(registro[3]).Equals(false))
                {
                    addErro(_nLine,
                             string.Format(VALIDACAOCAMPO, _nLine, "0000", "COD_FIN"),
                             "0000", "COD_FIN");
                }

                // PERIODO

                if (registro[4].Trim().Equals(""))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0000", "PERIODO"),
                               "0000", "PERIODO");
                }
                else if (!registro[4].Length.Equals(6))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0000", "PERIODO"),
                               "0000", "PERIODO");
                }
                else if (!validarDataMMYYYY(registro[4]))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOCAMPO, _nLine, "0000", "PERIODO"),
                               "0000", "PERIODO");
                }
                else
                {

                    // Builds the first day of the period as "01/MM/YYYY", for example "032013" to
                    // "01/03/2013", and compares it with 1 January 2012 via ToDateTime. "122011"
                    // is rejected and "012012" is accepted.
                    var dia = "01/" + registro[4].Substring(0, 2) + "/" + registro[4].Substring(2, 4);
                    var dataMin = new DateTime(2012, 1, 1);
                    if (dia.ToDateTime() < dataMin)
                    {
                        addErro(_nLine,
                                string.Format(VALIDACAOCAMPODESCRICAO, _nLine, "0000", "PERIODO", "Período informado deve ser igual ou maior que 01/2012."),
                               "0000", "PERIODO");
                    }
                }

                // NOME

                if (registro[5].Trim().Equals(""))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0000", "NOME"),
                               "0000", "NOME");
                }

                // CNPJ

                if (registro[6].Trim().Equals(""))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0000", "CNPJ"),
                               "0000", "CNPJ");
                }

                else if (!registro[6].Length.Equals(14))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0000", "CNPJ"),
                               "0000", "CNPJ");
                }

                else if (!validarCNPJ(registro[6]))
                {
                    addErro(_nLine,
                             string.Format(VALIDACAOCAMPO, _nLine, "0000", "CNPJ"),
                             "0000", "CNPJ");
                }

                // IE

                if (registro[7].Trim().Equals(""))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0000", "IE"),
                               "0000", "IE");
                }

                else if (!registro[7].Length.Equals(12))
                {
                    addErro(_nLine,
                               string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0000", "IE"),
                               "0000", "IE");
                }

                else if (ValidarInscEstadualSP(registro[7]).Equals(false))
                {
                    addErro(_nLine,
                                 string.Format(VALIDACAOCAMPO, _nLine, "0000", "IE"),
                                 "0000", "IE");
                }
            }
        }
    }
}
