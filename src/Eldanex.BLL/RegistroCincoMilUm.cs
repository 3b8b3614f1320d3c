/*
 * Checks a record 5001 line: it must split into exactly two pieces, and IND_MOV must be non-blank,
 * one character long, and 0 or 1. Each check returns on failure, so a line gets at most one error.
 */
using System;
using Eldanex.Entity;


namespace Eldanex.BLL
{
    public class RegistroCincoMilUm : BaseRegistro , IValidaRegistro
    {       
       
        #region IValidaRegistro Members

        public void ValidaRegistro(string _line, int _nLine)
        {
            String[] registro = _line.Split('|');

            if (registro.Length != 2)
            {
                addErro(_nLine, String.Format(VALIDACAONUMEROCAMPOS, _nLine, "5001"), "5001");
                return;
            }

            if (registro[1].Trim().Equals(""))
            {
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5001", "IND_MOV"), "5001", "IND_MOV");
                return;
            }

            if (!registro[1].Length.Equals(1))
            {
                addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "5001", "IND_MOV"), "5001", "IND_MOV");
                return;
            }

            // && binds tighter than ||, so this reads as "not numeric, or neither 0 nor 1"; for
            // example, 5 is numeric but is still rejected.
            if (!this.validarNumero(registro[1]) || registro[1] != "0" && registro[1] != "1")
            {
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5001", "IND_MOV"), "5001", "IND_MOV");
                return;
            }
        }

        #endregion
    }
}
