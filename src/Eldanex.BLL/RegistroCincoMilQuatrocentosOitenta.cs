/*
 * Checks a 5480 line that must split into exactly 6 pieces. DT_EMISSAO (index 1) and DT_S (index
 * 4) are parsed into nullable dates, and NUM_DOC (index 3) only has to be non-empty. Indexes 2 and
 * 5 are not inspected. After parsing, missing dates are reported, and when both dates parsed, an
 * issue date later than the exit date is rejected.
 */
using System;
using System.Security.Cryptography;
using System.IO.Compression;
using Eldanex.Entity;
namespace Eldanex.BLL
{
    class RegistroCincoMilQuatrocentosOitenta : BaseRegistro, IValidaRegistro
    {
        public void ValidaRegistro(string _line, int _nLine)
        {
            string[] registro = _line.Split('|');

            if (registro.Length != 6)
                addErro(_nLine,
                string.Format(VALIDACAONUMEROCAMPOS, _nLine, "5480"),
                "5480", null);
            else
            {
                // A null here means "no usable date". It covers both a wrong length and a failed
                // parse, and the later checks depend on that.
                DateTime? DT_EMISSAO = null;
                DateTime? DT_S = null;

                // A wrong length adds an obligatoriness error and leaves the date null, so the
                // same field also gets the "invalid" error further down.
                if (registro[1].Length != 8)
                {
                    addErro(_nLine,
                    string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5480", "DT_EMISSAO"),
                    "5480", "DT_EMISSAO");
                }
                else
                {
                    // Rebuilds ddMMyyyy as dd/MM/yyyy, for example "05032013" to "05/03/2013".
                    // DateTime.TryParse uses the current culture, so that culture decides how the
                    // day and month are read.
                    string DD_MM_YYYY = registro[1].Substring(0, 2) + '/' + registro[1].Substring(2, 2) + '/' + registro[1].Substring(4, 4);
                    DateTime processadorDeData;
                    if (DateTime.TryParse(DD_MM_YYYY, out processadorDeData))
                    {
                        DT_EMISSAO = processadorDeData;
                    }
                }
                if (registro[3].Length == 0)
                {
                    addErro(_nLine,
                    string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5480", "NUM_DOC"),
                    "5480", "NUM_DOC");
                }
                if (registro[4].Length != 8)
                {
                    addErro(_nLine,
                    string.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "5480", "DT_S"),
                    "5480", "DT_S");
                }
                else
                {
                    string DD_MM_YYYY = registro[4].Substring(0, 2) + '/' + registro[4].Substring(2, 2) + '/' + registro[4].Substring(4, 4);
                    DateTime processadorDeData;
                    if (DateTime.TryParse(DD_MM_YYYY, out processadorDeData))
                    {
                        DT_S = processadorDeData;
                    }
                }

                if (DT_EMISSAO == null)
                {
                    addErro(_nLine,
                    string.Format("Data de Emissão inválida !", _nLine, "5480", "DT_EMISSAO"),
                    "5480", "DT_EMISSAO");
                }
                // Both date-null checks run independently, so a line with both dates bad gets both
                // messages.
                if (DT_S == null)
                {
                    addErro(_nLine,
                    string.Format("Data de Saída inválida !", _nLine, "5480", "DT_S"),
                    "5480", "DT_S");
                }
                else if (DT_EMISSAO != null && DT_S != null)
                {
                    if (DT_EMISSAO > DT_S)
                    {
                        addErro(_nLine,
                        string.Format("Data de Saída não pode ser menor que a Data de Emissão !", _nLine, "5480", "DT_EMISSAO"),
                        "5480", "DT_EMISSAO");
                    }
                }
            }
        }
    }
}
