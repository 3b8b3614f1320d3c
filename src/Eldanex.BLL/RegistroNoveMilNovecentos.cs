/*
 * Validates a 9900 line: it must split into three parts, REG_BLC must be filled and exactly four
 * characters long, and QTD_REG_BLC must be filled.
 */
using System;

namespace Eldanex.BLL
{
    public class RegistroNoveMilNovecentos : BaseRegistro, IValidaRegistro
    {
        public void ValidaRegistro(string _line, int _nLine)
        {
            string[] registro = _line.Split('|');
            
            if (registro.Length != 3)
            {
                addErro(_nLine, String.Format(VALIDACAONUMEROCAMPOS, _nLine, "9900"), "9900");
                return;
            }
            //Verificação se o campo é vázio
            if (registro[1].Trim().Equals(""))
            {
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "9900", "REG_BLC"), "9900", "REG_BLC");
            }
            else
            //Verifica se o tamanho do campo é diferente de 4
            if (registro[1].Length != 4)
            {
                addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "9900", "REG_BLC"), "9900", "REG_BLC");
            }

            // QTD_REG_BLC is checked apart from REG_BLC, and only for presence, not for being
            // numeric or matching any count.
            if (registro[2].Trim().Equals(""))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "9900", "QTD_REG_BLC"), "9900", "QTD_REG_BLC");
        }
    }
}
