/*
 * Validates the single-field register tagged GlobalFields.TD9001. The line must split into exactly
 * two parts on '|', and IND_MOV must be present, one character long and equal to "0"; each failure
 * is reported through addErro.
 */
using System;
using Eldanex.DbComum;

namespace Eldanex.BLL
{
    public class RegistroNoveMilUm : BaseRegistro, IValidaRegistro
    {
        #region Campos

        #endregion

        #region Propriedades
        #endregion

        #region Construtores
        #endregion

        public bool Consistido { get; set; }

        public void ValidaRegistro(string _line, int _nLine)
        {
            var registro = _line.Split('|');

            if (registro.Length != 2)
                addErro(_nLine, string.Format(VALIDACAONUMEROCAMPOS, _nLine, GlobalFields.TD9001), GlobalFields.TD9001, null);
            else
            {
                if (registro[1].Trim().Equals(""))
                    addErro(_nLine, string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, GlobalFields.TD9001, "IND_MOV"), GlobalFields.TD9001, "IND_MOV");
                else
                    if (registro[1].Length != 1)
                        addErro(_nLine, string.Format(VALIDACAOTAMANHOCAMPO, _nLine, GlobalFields.TD9001, "IND_MOV"), GlobalFields.TD9001, "IND_MOV");
                    else
                    {
                        // Only "0" is accepted; any other single character, such as "1", is
                        // reported as an invalid value.
                        if (!(registro[1].Equals("0")))
                            addErro(_nLine, string.Format(VALIDACAOCAMPO, _nLine, GlobalFields.TD9001, "IND_MOV"), GlobalFields.TD9001, "IND_MOV");

                    }
            }
        }
    }
}
