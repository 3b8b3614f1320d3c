/*
 * Checks a 5800 line that must split into exactly 3 pieces. VL_CRED must be present and pass
 * validarDecimal, and DESCRIÇÃO only has to be non-empty. Both fields are checked independently,
 * so both errors can appear for one line.
 */
using System;
using System.Security.Cryptography;
using System.IO.Compression;
using Eldanex.Entity;
namespace Eldanex.BLL
{
    public class RegistroCincoMilOitocentos : BaseRegistro, IValidaRegistro
    {

        public void ValidaRegistro(string _line, int _nLine)
        {

            string[] registro = _line.Split('|');


            if (!(registro.Length == 3))
                addErro(_nLine,
                        string.Format(VALIDACAONUMEROCAMPOS, _nLine, "5800"),
                        "5800", null);
            else
            {
                //VL_CRED
                if (string.IsNullOrEmpty(registro[1]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5800", "VL_CRED"),
                        "5800", "VL_CRED");
                }
                else if (!validarDecimal(registro[1]))
                {
                    addErro(_nLine,
                             string.Format(VALIDACAOCAMPO, _nLine, "5800", "VL_CRED"),
                             "5800", "VL_CRED");
                }

                //DESCRICAO
                if (string.IsNullOrEmpty(registro[2]))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5800", "DESCRIÇÃO"),
                        "5800", "DESCRIÇÃO");
                }
            }
        }
    }





}
