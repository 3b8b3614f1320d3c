using System;

namespace Eldanex.BLL
{
    public class RegistroCincoMilDuzentosSessenta : BaseRegistro, IValidaRegistro
    {
        public void ValidaRegistro(string _line, int _nLine)
        {
            string[] registro = _line.Split('|');

            if (registro.Length != 6)
                addErro(_nLine,
                string.Format(VALIDACAONUMEROCAMPOS, _nLine, "5260"),
                "5260", null);
            else
            {
                DateTime? DT_EMISSAO = null;
                DateTime? DT_E = null;

                if (registro[1].Length != 8)
                {
                    addErro(_nLine,
                    string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5260", "DT_EMISSAO"),
                    "5260", "DT_EMISSAO");
                }
                else
                {
                    string DDMMYYYY = registro[1].Substring(0, 2) + '/' + registro[1].Substring(2, 2) + '/' + registro[1].Substring(4, 4);
                    DateTime processadorDeData;
                    if (DateTime.TryParse(DDMMYYYY, out processadorDeData))
                    {
                        DT_EMISSAO = processadorDeData;
                    }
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
                else
                {
                    string DDMMYYYY = registro[4].Substring(0, 2) + '/' + registro[4].Substring(2, 2) + '/' + registro[4].Substring(4, 4);
                    DateTime processadorDeData;
                    if (DateTime.TryParse(DDMMYYYY, out processadorDeData))
                    {
                        DT_E = processadorDeData;
                    }
                }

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
                    addErro(_nLine, "Data de Entrada não pode ser menor que a Data de Emissão !", "5260", "DT_EMISSAO");
                }
            }
        }
    }
}
