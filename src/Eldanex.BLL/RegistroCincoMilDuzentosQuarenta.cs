/*
 * Checks one pipe-delimited 5240 line and records every problem through the inherited addErro, so
 * a single line can produce several errors. The line must split into exactly 9 pieces. Each field
 * is then checked on its own, in a blank, then length, then content order, and a field stops at
 * its first failure. The Registro0000 property only stores a string, and ValidaRegistro never
 * reads it.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.IO.Compression;
using Eldanex.Entity;

namespace Eldanex.BLL
{
    public class RegistroCincoMilDuzentosQuarenta : BaseRegistro, IValidaRegistro
    {
        private string registro0000;
        public void ValidaRegistro(string _line, int _nLine)
        {


            // Split keeps empty entries, so adjacent pipes produce empty strings and the piece
            // count is always the separator count plus one; index 0 is never examined here.
            string[] registro = _line.Split('|');


            // A wrong count adds one line-level error with a null field name and skips every field
            // check, because indexes up to 8 would otherwise fall out of range.
            if (!(registro.Length == 9))
                addErro(_nLine,
                        string.Format(VALIDACAONUMEROCAMPOS, _nLine, "5240"),
                        "5240", null);
            else
            {
                //Código
                if (registro[1].Trim().Equals(""))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5240", "COD_DA"),
                        "5240", "COD_DA");
                }
                else if (!(registro[1].Length == 1))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "5240", "COD_DA"),
                        "5240", "COD_DA");
                }
                else if (registro[1] != "0" && registro[1] != "1")
                {
                    addErro(_nLine,
                             string.Format(VALIDACAOCAMPO, _nLine, "5240", "COD_DA"),
                             "5240", "COD_DA");
                }

                //UF
                if (registro[2].Trim().Equals(""))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5240", "UF"),
                        "5240", "UF");
                }
                else if (!(registro[2].Length == 2))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "5240", "UF"),
                        "5240", "UF");
                }
                else if (!ListaUF.Contains(registro[2].Trim()))
                {
                    addErro(_nLine,
                             string.Format(VALIDACAOCAMPO, _nLine, "5240", "UF"),
                             "5240", "UF");
                }

              
                // NUM_DA/COD_AUT
                if (registro[3].Trim().Equals(String.Empty) &&
                    registro[4].Trim().Equals(String.Empty))
                {
                    addErro(_nLine,
                                      string.Format(VALIDACAOCAMPO, _nLine, "5240", "NUM_DA"),
                                      "5240", "NUM_DA");
                    addErro(_nLine,
                                      string.Format(VALIDACAOCAMPO, _nLine, "5240", "COD_AUT"),
                                      "5240", "COD_AUT");
                }

                //VL_DA
                if (string.IsNullOrEmpty(registro[5]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5240", "VL_DA"),
                        "5240", "VL_DA");
                }
                else if (!validarDecimal(registro[5]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOCAMPO, _nLine, "5240", "VL_DA"),
                        "5240", "VL_DA");
                }

                //DT_VCTO
                if (registro[6].Trim().Equals(""))
                {
                    addErro(_nLine,
                       string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5240", "DT_VCTO"),
                       "5240", "DT_VCTO");
                }
                else if (!(registro[6].Length == 8))
                {
                    addErro(_nLine,
                       string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "5240", "DT_VCTO"),
                       "5240", "DT_VCTO");
                }
                else if (!validarDataDDMMYYYY(registro[6]))
                {
                    addErro(_nLine,
                    string.Format(VALIDACAOCAMPO, _nLine, "5240", "DT_VCTO"),
                    "5240", "DT_VCTO");
                }

                //DT_PAGTO
                if (registro[7].Trim().Equals(""))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5240", "DT_PAGTO"),
                        "5240", "DT_PAGTO");
                }
                else if (!(registro[7].Length == 8))
                {
                    addErro(_nLine,
                       string.Format(VALIDACAOTAMANHOCAMPO, _nLine, "5240", "DT_PAGTO"),
                       "5240", "DT_PAGTO");
                }
                else if (!validarDataDDMMYYYY(registro[7]))
                {
                    addErro(_nLine,
                    string.Format(VALIDACAOCAMPO, _nLine, "5240", "DT_PAGTO"),
                    "5240", "DT_PAGTO");
                }

                //CRED_UTIL
                if (!String.IsNullOrEmpty(registro[8].ToString().Trim()) &&
                    !validarDecimal(registro[8]))
                {
                    addErro(_nLine,
                       string.Format(VALIDACAOCAMPO, _nLine, "5240", "CRED_UTIL"),
                       "5240", "CRED_UTIL");
                }
            }
        }
        /// <summary>
        /// This value is held for the caller and is not used in validation.
        /// </summary>
        public string Registro0000
        {
            get { return registro0000; }
            set { registro0000 = value; }
        }
    }
}
