/*
 * Checks one pipe-delimited line of record 5460. It splits the line and rejects it outright if the
 * field count is wrong; otherwise it tests each of the eight fields in turn. Each failure goes
 * through the inherited addErro with the line number, record code and field name. Field checks
 * don't stop at the first failure, so one line can yield several errors. Registro5400 only stores
 * a string that callers set, and validation never reads it.
 */
using System;
using Eldanex.Entity;


namespace Eldanex.BLL
{
    public class RegistroCincoMilQuatrocentosSessenta : BaseRegistro,IValidaRegistro
    {
        
        private string registro5400;

        #region IValidaRegistro Members

        public void ValidaRegistro(string _line, int _nLine)
        {
            String[] registro = _line.Split('|');

            // Nine pieces are needed so that fields 1 through 8 can be indexed; for example, a
            // line with eight separators splits into nine pieces. Any other count reports one
            // error and skips every field check.
            if (registro.Length != 9)
            {
                addErro(_nLine, String.Format(VALIDACAONUMEROCAMPOS, _nLine, "5460"), "5460");
                return;
            }

            //COD_DA
            if (!registro[1].Trim().Equals(""))
            {
                // COD_DA must be exactly one character, 0 or 1. The length is taken from the
                // untrimmed value, so " 1" passes the blank test but fails here.
                if (registro[1].Length != 1)
                {
                    addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "5460", "COD_DA"), "5460", "COD_DA");
                }
                else if (!registro[1].Equals("0") && !registro[1].Equals("1"))
                {
                    addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5460", "COD_DA"), "5460", "COD_DA");
                }
            }
            else
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5460", "COD_DA"), "5460", "COD_DA");

            //NUM_DA e COD_AUT
            if (registro[3].Trim().Equals("") && registro[4].Trim().Equals(""))
            {
                // An error is reported only when NUM_DA and COD_AUT are both blank, and then once
                // for each field; filling in either one is enough.
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5460", "NUM_DA"), "5460", "NUM_DA");
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5460", "COD_AUT"), "5460", "COD_AUT");
            }

            //UF
            if (String.IsNullOrEmpty(registro[2]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5460", "UF"), "5460", "UF");
            else
            {
                // The UF is looked up as written, without trimming, in ListaUF from the base
                // class. A whitespace-only value therefore reaches this lookup instead of getting
                // the required-field error.
                if (!ListaUF.Contains(registro[2]))
                {
                    addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5460", "UF"), "5460", "UF");
                }
            }
            //VL_DA
            if (String.IsNullOrEmpty(registro[5]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5460", "VL_DA"), "5460", "VL_DA");
            else if (!validarDecimal(registro[5]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5460", "VL_DA"), "5460", "VL_DA");

            //DT_VCTO
            if (String.IsNullOrEmpty(registro[6]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5460", "DT_VCTO"), "5460", "DT_VCTO");
            else if (!validarDataDDMMYYYY(registro[6].ToString()))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5460", "DT_VCTO"), "5460", "DT_VCTO");

            //DT_PGTO
            if (String.IsNullOrEmpty(registro[7]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5460", "DT_PGTO"), "5460", "DT_PGTO");
            else if (!validarDataDDMMYYYY(registro[7]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5460", "DT_PGTO"), "5460", "DT_PGTO");
            //CRED_UTIL
            if (String.IsNullOrEmpty(registro[8]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5460", "CRED_UTIL"), "5460", "CRED_UTIL");
            else if (!validarDecimal(registro[8]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5460", "CRED_UTIL"), "5460", "CRED_UTIL");

        }
        public string Registro5400
        {
            get { return registro5400; }
            set { registro5400 = value; }
        }

        #endregion 
    }
}
