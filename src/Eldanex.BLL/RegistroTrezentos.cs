/*
 * Checks one 0300 line, split on '|', for its field count, its COD_MERC and its COD_NCM. Each
 * error goes through addErro with the line number, a formatted message, the register and, where
 * there is one, the field. The list given to the constructor holds the 0300 lines that the
 * duplicate checks count against.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldanex.BLL
{
    public class RegistroTrezentos : BaseRegistro, IValidaRegistro
    {
        private List<string> listaRegistro;

        public RegistroTrezentos(List<string> listaRegistro0300)
        {
            this.listaRegistro = listaRegistro0300;
        }

        public void ValidaRegistro(string _line, int _nLine)
        {
            string[] registro = _line.Split('|');

            // A valid line has exactly three parts, such as "0300|1|10019900". A trailing '|'
            // would give four parts and fail here, and no field checks run after that.
            if (registro.Length != 3)
            {
                addErro(_nLine, String.Format(VALIDACAONUMEROCAMPOS, _nLine, "0300"), "0300");
                return;
            }

            #region Validações para o campo COD_MERC
            if (registro[1].Trim().Equals(""))
            {
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0300", "COD_MERC"), "0300", "COD_MERC");
            }
            else if (!validarNumero(registro[1]))
            {
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "0300", "COD_MERC"), "0300", "COD_MERC");
            }
            else if (listaRegistro.Count(p => p.Split('|').Length > 1 && p.Split('|')[1].Equals(registro[1])) > 1)
            {
                // Duplicates are flagged when the count is above one, not zero, so a code that
                // appears once in the list passes. List entries with fewer than two fields are
                // skipped by the length test.
                addErro(_nLine, String.Format(VALIDACAOCAMPODUPLICADO, _nLine, "0300", "COD_MERC"), "0300", "COD_MERC");
            }
            #endregion

            #region Validações para o campo COD_NCM
            // COD_NCM is optional: a blank value skips the check. Both sides are trimmed here,
            // while COD_MERC is compared untrimmed.
            if (!registro[2].Trim().Equals("") && listaRegistro.Count(p => p.Split('|').Length > 2 && p.Split('|')[2].Trim().Equals(registro[2].Trim())) > 1)
            {
                addErro(_nLine, String.Format(VALIDACAOCAMPODUPLICADO, _nLine, "0300", "COD_NCM"), "0300", "COD_NCM");
            }
            #endregion
        }
    }
}
