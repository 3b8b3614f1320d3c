/*
 * Checks the 9999 line, which must split into exactly 2 pieces. QTD_LIN must be present and
 * numeric, and must equal TotalRegistros. The caller has to set TotalRegistros to the file's line
 * count before calling ValidaRegistro, because otherwise the default of 0 is compared.
 */
using System;
using System.Security.Cryptography;
using System.IO.Compression;
using Eldanex.Entity;
namespace Eldanex.BLL
{
    public class RegistroNoveMilNovecentosNoventaNove : BaseRegistro, IValidaRegistro
    {
        private int totalRegistros;

        public void ValidaRegistro(string _line, int _nLine)
        {


            string[] registro = _line.Split('|');


            if (!(registro.Length == 2))
                addErro(_nLine,
                        string.Format(VALIDACAONUMEROCAMPOS, _nLine.ToString(), "9999", null),
                        "9999", null);
            else
            {
                //QTD_LIN
                if (registro[1].Trim().Equals(""))
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "9999", "QTD_LIN"),
                        "9999", "QTD_LIN");
                }
                else
                {
                    // validarNumero guards the int.Parse below, so the parse only runs on text it
                    // has accepted.
                    if (!validarNumero(registro[1]))
                    {
                        addErro(_nLine,
                        string.Format(VALIDACAOTIPOCAMPO, _nLine, "9999", "QTD_LIN", "Numérico"),
                        "9999", "QTD_LIN");
                    }
                    else
                    {
                        // Any difference from the expected total, higher or lower, produces the
                        // same fixed message.
                        if (int.Parse(registro[1]) != TotalRegistros)
                            addErro(_nLine, "O registro  9999  é obrigatório e deve informar exatamente o mesmo número de linhas constantes no arquivo.", "9999", "QTD_ LIN_C");
                    }
                }
            }
        }

        public int TotalRegistros
        {
            get { return totalRegistros; }
            set { totalRegistros = value; }
        }
    }



}
