/*
 * Checks the 0990 line, which must split into exactly 2 pieces. QTD_LIN_0 must be non-blank, made
 * only of digits, and equal to TotalBloco0. The caller must assign TotalBloco0, the block 0 line
 * count, before calling ValidaRegistro, because otherwise 0 is compared.
 */
using System;
using System.Security.Cryptography;
using System.IO.Compression;
using Eldanex.Entity;
using System.Text.RegularExpressions;
namespace Eldanex.BLL
{
    public class RegistroNovecentosNoventa : BaseRegistro, IValidaRegistro
    {
        private int totalBloco0;

        public void ValidaRegistro(string _line, int _nLine)
        {
            string[] registro = _line.Split('|');

            if (!(registro.Length == 2))
                addErro(_nLine,
                        string.Format(VALIDACAONUMEROCAMPOS, _nLine, "0990"),
                        "0990", null);
            else
            {
                //QTD_LIN_0
                if (registro[1].Trim() == "")
                {
                    addErro(_nLine,
                        string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0990", "QTD_LIN_0"),
                        "0990", "QTD_LIN_0");
                }
                else
                {
                    // The pattern length is taken from the value itself, so the regex demands that
                    // every character be a digit. For example, "12" builds ^(\d{2})$. The
                    // untrimmed value is tested, so surrounding spaces fail.
                    string regexPattern = @"^(\d{" + registro[1].Length + "})$";
                    Regex regex = new Regex(regexPattern);

                    if (!regex.IsMatch(registro[1]))
                    {
                        addErro(_nLine,
                        string.Format(VALIDACAOTIPOCAMPO, _nLine, "0990", "QTD_LIN_0", "Numérico"),
                        "0990", "QTD_LIN_0");
                    }
                    else
                    {
                        // Leading zeros are fine: "0012" parses to 12 and is compared with
                        // TotalBloco0.
                        if (int.Parse(registro[1]) != this.TotalBloco0)
                            addErro(_nLine, "Erro de validação para o  bloco 0. O registro  0990  é obrigatório e deve informar exatatamente o mesmo número de linhas constantes do bloco 0.", "0990", "QTD_ LIN_0");
                    }
                }
            }
        }
        
        public int TotalBloco0
        {
            get { return totalBloco0; }
            set { totalBloco0 = value; }
        }
    }
}
