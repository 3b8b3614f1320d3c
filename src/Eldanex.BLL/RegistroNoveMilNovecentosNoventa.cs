/*
 * Checks the 9990 line. Its QTD_LIN_9 must be all digits and must equal TotalBloco9, which has to
 * be set before ValidaRegistro is called.
 */
using System;
using System.Text.RegularExpressions;
using Eldanex.Entity;


namespace Eldanex.BLL
{
    public class RegistroNoveMilNovecentosNoventa : BaseRegistro, IValidaRegistro
    {
        private int totalBloco9;
        /// <summary>
        /// Expected line count for block 9. If it is left unset it stays 0, so any nonzero
        /// QTD_LIN_9 is reported.
        /// </summary>
        public int TotalBloco9
        {
            get { return totalBloco9; }
            set { totalBloco9 = value; }
        }


        #region IValidaRegistro Members

        public void ValidaRegistro(string _line, int _nLine)
        {
            String[] registro = _line.Split('|');

            if (registro.Length != 2)
            {
                addErro(_nLine, String.Format(VALIDACAONUMEROCAMPOS, _nLine, "9990", null), "9990");
                return;
            }

            if (registro[1].Trim().Equals(""))
            {
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "9990", "QTD_LIN_9"), "9990", "QTD_LIN_9");
                return;
            }

            // The pattern uses the field's own length, so every character must be a digit; for 42
            // it becomes ^(\d{2})$, while 4a fails.
            String _strRegex = "^(\\d{" + registro[1].Length + "})$";
            Regex re = new Regex(_strRegex);
            if (!(re.IsMatch(registro[1])))
                addErro(_nLine, string.Format(VALIDACAOTIPOCAMPO, _nLine, "9990", "QTD_LIN_9", "Numérico"), "9990", "QTD_LIN_9");
            else if (!(Int32.Parse(registro[1]) == TotalBloco9))
                addErro(_nLine, "Erro de validação para o  bloco 9. O registro  9990  é obrigatório e deve informar exatatamente o mesmo número de linhas constantes do bloco 9.", "9990", "QTD_LIN_9");
        }
    }
}

        #endregion
