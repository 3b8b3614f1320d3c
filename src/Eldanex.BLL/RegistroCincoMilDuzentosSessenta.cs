/*
 * Checks one pipe-separated 5260 line and adds an error to the inherited list for each problem
 * found; it returns nothing, so callers read ListaErro afterwards. The line must split into
 * exactly six fields; otherwise only the field-count error is recorded. Fields 1 and 4 must be
 * dates and field 3 non-empty, and the other fields are not checked.
 */
using System;

namespace Eldanex.BLL
{
    public class RegistroCincoMilDuzentosSessenta : BaseRegistro, IValidaRegistro
    {
        public void ValidaRegistro(string _line, int _nLine)
        {
            // For example "5260|01022024|A|123|05022024|B" gives six pieces.
            string[] registro = _line.Split('|');

            if (registro.Length != 6)
                addErro(_nLine,
                string.Format(VALIDACAONUMEROCAMPOS, _nLine, "5260"),
                "5260", null);
            else
            {
                // Length errors do not stop the parse below, so a seven-character date yields both
                // this error and the "inválida" one.
                if (registro[1].Length != 8)
                {
                    addErro(_nLine,
                    string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5260", "DT_EMISSAO"),
                    "5260", "DT_EMISSAO");
                }
                if (registro[3].Length == 0)
                {
                    addErro(_nLine,
                    string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5260", "NUM_DOC"),
                    "5260", "NUM_DOC");
                }
                if (registro[4].Length != 8)
                {
                    addErro(_nLine,
                    string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5260", "DT_E"),
                    "5260", "DT_E");
                }

                DateTime? DT_EMISSAO = LerData(registro[1]);
                DateTime? DT_E = LerData(registro[4]);

                if (DT_EMISSAO == null)
                {
                    addErro(_nLine, "Data de Emissão inválida !", "5260", "DT_EMISSAO");
                }
                if (DT_E == null)
                {
                    addErro(_nLine, "Data de Entrada inválida !", "5260", "DT_E");
                }
                else if (DT_EMISSAO != null && DT_EMISSAO > DT_E)
                {
                    // Reached only when both dates parsed; an entry date before the issue date is
                    // reported against DT_EMISSAO.
                    addErro(_nLine, "Data de Entrada não pode ser menor que a Data de Emissão !", "5260", "DT_EMISSAO");
                }
            }
        }

        /// <summary>
        /// Data DDMMYYYY lida na cultura corrente como DD/MM/YYYY; nula quando não tem 8 caracteres ou não é data
        /// </summary>
        private static DateTime? LerData(string DDMMYYYY)
        {
            DateTime processadorDeData;
            // The digits are rebuilt as DD/MM/YYYY but parsed in the current culture, so
            // "01022024" is 1 February in a day-first culture and 2 January in a month-first one.
            if (DDMMYYYY.Length == 8 && DateTime.TryParse(DDMMYYYY.Substring(0, 2) + '/' + DDMMYYYY.Substring(2, 2) + '/' + DDMMYYYY.Substring(4, 4), out processadorDeData))
                return processadorDeData;
            return null;
        }
    }
}
