/*
 * Checks one pipe-delimited line of record 5640 against the field layout and against the product
 * codes from the 0300 lines that the constructor receives. Each field runs an if/else-if chain, so
 * at most one error is reported per field, but every field is still checked after earlier ones
 * fail. Only a wrong field count stops early. The 0300 list must be filled before lines are
 * validated, because COD_MERC is matched against its contents at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldanex.BLL
{
    public class RegistroCincoMilSeiscentosQuarenta : BaseRegistro, IValidaRegistro
    {
        /// <summary>
        /// Raw 0300 lines, held by reference. COD_MERC is accepted only when it equals the second
        /// pipe piece of one of these lines.
        /// </summary>
        private List<string> _listaRegistroTrezentos;
        public RegistroCincoMilSeiscentosQuarenta(List<string> listaRegistroTrezentos)
        {
            _listaRegistroTrezentos = listaRegistroTrezentos;
        }

        public void ValidaRegistro(String _line, Int32 _nLine)
        {
            String[] registro = _line.Split('|');

            // Eight pieces give fields 1 through 7. CFOP must be four digits starting with 5, 6 or
            // 7: 5102 passes, while 1102 gets the descriptive error. ALIQ_ICMS is parsed after
            // validarDecimal and rejected only above 25, so exactly 25 passes.
            if (registro.Length != 8)
            {
                addErro(_nLine, String.Format(VALIDACAONUMEROCAMPOS, _nLine, "5640"), "5640");
                return;
            }

            //CFOP
            if (String.IsNullOrEmpty(registro[1]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5640", "CFOP"), "5640", "CFOP");
            else if (registro[1].Length != 4)
                addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "5640", "CFOP"), "5640", "CFOP");
            else if (!validarNumero(registro[1]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5640", "CFOP"), "5640", "CFOP");
            else if (registro[1].Substring(0, 1) != "5" && registro[1].Substring(0, 1) != "6" && registro[1].Substring(0, 1) != "7")
                addErro(_nLine, string.Format(VALIDACAOCAMPODESCRICAO, _nLine, "5640", "CFOP",
                        "Campo de saída deve ter o primeiro dígito com valor 5, 6 ou 7."), "5640", "CFOP");
            //COD_MERC
            if (String.IsNullOrEmpty(registro[2]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5640", "COD_MERC"), "5640", "COD_MERC");
            else if (!validarNumero(registro[2]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5640", "COD_MERC"), "5640", "COD_MERC");
            else
            {
                // Each 0300 line is split, and its piece at index 1 is compared by exact string
                // equality, so 0123 and 123 don't match. Lines without a separator are skipped by
                // the length test. The error is added when no line matches, including when the
                // list is empty.
                if (_listaRegistroTrezentos.Where(p => p.Split('|').Length > 1 && p.Split('|')[1].ToString().Equals(registro[2])).Count() == 0)
                    addErro(_nLine, string.Format(VALIDACAOCAMPODESCRICAO, _nLine, "5640", "COD_MERC",
                        "Código da Mercadoria não foi informado no registro 0300, campo 02"), "5640", "COD_MERC");
            }
            //QTDE_SAI
            if (String.IsNullOrEmpty(registro[3]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5640", "QTDE_SAI"), "5640", "QTDE_SAI");
            else if (!validarDecimal(registro[3]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5640", "QTDE_SAI"), "5640", "QTDE_SAI");
            //V_SAI
            if (String.IsNullOrEmpty(registro[4]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5640", "V_SAI"), "5640", "V_SAI");
            else if (!validarDecimal(registro[4]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5640", "V_SAI"), "5640", "V_SAI");
            //VL_BC_ICMS
            if (String.IsNullOrEmpty(registro[5]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5640", "VL_BC_ICMS"), "5640", "VL_BC_ICMS");
            else if (!validarDecimal(registro[5]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5640", "VL_BC_ICMS"), "5640", "VL_BC_ICMS");
            //ALIQ_ICMS
            if (String.IsNullOrEmpty(registro[6]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5640", "ALIQ_ICMS"), "5640", "ALIQ_ICMS");
            else if (!validarDecimal(registro[6]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5640", "ALIQ_ICMS"), "5640", "ALIQ_ICMS");
            else if (Decimal.Parse(registro[6]) > 25)
                addErro(_nLine, string.Format(VALIDACAOCAMPODESCRICAO, _nLine, "5640", "ALIQ_ICMS",
                        "Alíquota do ICMS não pode ser superior a 25,00%."), "5640", "ALIQ_ICMS");
            //V_ICMS
            if (String.IsNullOrEmpty(registro[7]))
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5640", "V_ICMS"), "5640", "V_ICMS");
            else if (!validarDecimal(registro[7]))
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "5640", "V_ICMS"), "5640", "V_ICMS");
        }
    }
}
