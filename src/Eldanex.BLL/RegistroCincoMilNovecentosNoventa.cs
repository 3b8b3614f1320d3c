/*
 * Validates the 5990 line that closes block 5: QTD_LIN_C must be numeric and equal to TotalBloco5,
 * which the caller sets before calling.
 */
using System;
using System.Text.RegularExpressions;

namespace Eldanex.BLL
{
    public class RegistroCincoMilNovecentosNoventa : BaseRegistro, IValidaRegistro
    {
        /// <summary>
        /// Defaults to 0 until the setter is called, so only a count of zero would pass.
        /// </summary>
        int totalBloco5;

        public void ValidaRegistro(string _line, int _nLine)
        {
            string[] registro = _line.Split('|');

            // Exactly two pipe-separated parts are required, the second being QTD_LIN_C; any other
            // count ends with a single error.
            if (registro.Length != 2)
            {
                addErro(_nLine, String.Format(VALIDACAONUMEROCAMPOS, _nLine, "5990"), "5990");
                return;
            }

            //Verificação se o campo é vázio
            if (registro[1].Trim().Equals(""))
            {
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5990", "QTD_LIN_C"), "5990", "QTD_LIN_C");
            }
            else
            {
                //Verificação se o campo tem algum caractere diferente de numérico
                string pattern = "^(\\d{" + registro[1].Length + "})$";
                Regex regex = new Regex(pattern);

                if (!regex.IsMatch(registro[1]))
                {
                    addErro(_nLine, String.Format(VALIDACAOTIPOCAMPO, _nLine, "5990", "QTD_LIN_C","Numérico"), "5990", "QTD_LIN_C");
                }
                else
                {
                //Caso não seja vazio, validar se foi preenchido corretamente como especificado no arquivo de validação - QTD_LIN_C
                if (int.Parse(registro[1]) != TotalBloco5)
                    addErro(_nLine, "Erro de validação para o  bloco 5. O registro  5990  é obrigatório e deve informar exatatamente o mesmo número de linhas constantes do bloco 5.", "5990", "QTD_ LIN_C");
                }
            }
        }

        public int TotalBloco5
        {
            get { return totalBloco5; }
            set { totalBloco5 = value; }
        }
    }
}
