/*
 * Validates the 0001 line: after a two-part split, IND_MOV must be filled, one character long, and
 * either 0 or 1, with only the first failing rule reported.
 */
using System;

namespace Eldanex.BLL
{
    public class RegistroUm : BaseRegistro, IValidaRegistro
    {
        public void ValidaRegistro(string _line, int _nLine)
        {
            string[] registro = _line.Split('|');

            if (registro.Length != 2)
            {
                addErro(_nLine, String.Format(VALIDACAONUMEROCAMPOS, _nLine, "0001"), "0001");
                return;
            }

            //Verificação se o campo é vázio
            if (registro[1].Trim().Equals(""))
            {
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0001", "IND_MOV"), "0001", "IND_MOV");
            }
            else
            if (!registro[1].Length.Equals(1))
            {
                addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0001", "IND_MOV"), "0001", "IND_MOV");
            }
            else
            if (registro[1] != "0" && registro[1] != "1")
            {
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "0001", "IND_MOV"), "0001", "IND_MOV");
            }
        }     
    }
}
