using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldanex.Entities;
using Eldanex.Exemplo;
using Xunit;

namespace Eldanex.BLL.Tests
{
    /// <summary>
    /// O arquivo inteiro passa pelo exemplo (exemplo validar ARQUIVO): hierarquia, obrigatoriedade, registros, 9900 e log
    /// </summary>
    [Collection("Log de erros")]
    public class ArquivoTests
    {
        private static List<string> Exemplo()
        {
            return File.ReadAllLines(RegistrosTests.Exemplo).ToList();
        }

        /// <summary>
        /// Valida as linhas como "exemplo validar ARQUIVO" e devolve o log (linha;erro;registro;campo); o código de saída é 1 quando há erros
        /// </summary>
        private static List<string> Log(List<string> linhas)
        {
            string arquivo = Path.GetTempFileName();
            File.WriteAllLines(arquivo, linhas);
            int codigo = Programa.Main(new[] { "validar", arquivo });
            // Opening with FileShare.None throws while another handle still holds the file, so the
            // test fails if validation left it open.
            File.Open(arquivo, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            File.Delete(arquivo);

            // A fresh Validador is used only for its log path, which ValidarArquivo deletes and
            // rewrites on each run. The exit code must be 1 exactly when the log has lines, which
            // ties the log to the error counter that Programa.Main checks.
            List<string> log = File.ReadAllLines(new Validador().PathArquivoErro).ToList();
            Assert.Equal(log.Count > 0 ? 1 : 0, codigo);
            return log;
        }

        /// <summary>
        /// Moves a line so it sits just before another one. The target index is looked up after the
        /// removal, so it still points at antesDe; an absent antesDe gives -1, and Insert then
        /// throws.
        /// </summary>
        private static void Mover(List<string> linhas, string registro, string antesDe)
        {
            linhas.Remove(registro);
            linhas.Insert(linhas.IndexOf(antesDe), registro);
        }

        [Fact]
        public void ExemploNaoTemErros()
        {
            Assert.Empty(Log(Exemplo()));
        }

        [Fact]
        public void HierarquiaCriticaRegistroForaDeOrdemEFilhoSobOutroPai()
        {
            List<string> linhas = Exemplo();
            Mover(linhas, "0300|1|10019900", linhas[2]);
            Mover(linhas, "5440|5101|1|5,00|500,00|500,00|18,00|90,00", "5240|0|SP|123456||100,00|20012025|20012025|100,00");

            List<string> log = Log(linhas);

            Assert.Contains("3;" + String.Format(Constantes.VALIDACAOESTRUTURAHIERARQUICA, 3, "0300") + ";0300;", log);
            Assert.Contains("4;" + String.Format(Constantes.VALIDACAOESTRUTURAHIERARQUICA, 4, "0150") + ";0150;", log);
            Assert.Contains("10;" + String.Format(Constantes.VALIDACAOESTRUTURAHIERARQUICA, 10, "5440") + ";5440;", log);
        }

        [Fact]
        public void Segundo0990EhCriticadoPelaOcorrencia()
        {
            List<string> linhas = Exemplo();
            linhas.Insert(6, "0990|5");

            Assert.Contains("7;" + String.Format(Constantes.VALIDACAOOCORRENCIAUMPRAUM, 7, "0990") + ";0990;", Log(linhas));
        }

        [Fact]
        public void RegistrosObrigatoriosEOcorrenciaPeloIndicadorDeMovimento()
        {
            List<string> sem5220 = Exemplo();
            sem5220.Remove("5220|1101|1|10,00|1000,00|1000,00|18,00");
            Assert.Contains("0;" + String.Format(Constantes.VALIDACAOREGISTROSOBRIGATORIOS, "5220") + ";5220;", Log(sem5220));

            List<string> sem9900 = Exemplo();
            sem9900.RemoveAll(l => l.StartsWith("9900"));
            Assert.Contains("0;" + String.Format(Constantes.VALIDACAOREGISTROSOBRIGATORIOS, "9900") + ";9900;", Log(sem9900));

            List<string> semMovimento = Exemplo();
            // Only the second line changes, to "0001|1"; the log then reports 0150 as occurring
            // incorrectly.
            semMovimento[1] = "0001|1";
            Assert.Contains("0;" + String.Format(Constantes.VALIDACAOREGISTROOCORRENCIAINCORRETA, "0150") + ";0150;", Log(semMovimento));
        }

        [Fact]
        public void Registro9900ConfereQuantidadeERegistroPresente()
        {
            List<string> linhas = Exemplo();
            // Both indexes are zero-based, so the expected log lines add one. One entry gets a
            // wrong count, and the other names 5700, which no line of the file carries.
            int quantidade = linhas.IndexOf("9900|0300|1"), ausente = linhas.IndexOf("9900|5800|1");
            linhas[quantidade] = "9900|0300|2";
            linhas[ausente] = "9900|5700|1";

            List<string> log = Log(linhas);

            Assert.Contains((quantidade + 1) + ";" + String.Format(Constantes.VALIDACAOCAMPODESCRICAO, quantidade + 1, "9900", "QTD_REG_BLC", "Soma do Registro 0300 inválido.") + ";9900;QTD_REG_BLC", log);
            Assert.Contains((ausente + 1) + ";" + String.Format(Constantes.VALIDACAOCAMPODESCRICAO, ausente + 1, "9900", "REG_BLC", "Registro 5700 informado não corresponde a algum dos presentes no arquivo.") + ";9900;REG_BLC", log);
        }

        [Fact]
        public void RegistroDesconhecidoEhCriticadoSemPararAValidacao()
        {
            List<string> linhas = Exemplo();
            int linha = linhas.FindIndex(l => l.StartsWith("5800|"));
            // Replacing the first four characters gives an unknown REG. The register column stays
            // empty, since formatting null yields an empty string.
            linhas[linha] = "5700" + linhas[linha].Substring(4);

            Assert.Contains((linha + 1) + ";" + String.Format(Constantes.VALIDACAOCAMPO, linha + 1, null, "REG") + ";;REG", Log(linhas));

            // A line shorter than four characters makes the hierarchy step throw; ValidarArquivo
            // catches that, and the line is still reported.
            linhas[linha] = "57";
            Assert.Contains((linha + 1) + ";" + String.Format(Constantes.VALIDACAOCAMPO, linha + 1, null, "REG") + ";;REG", Log(linhas));
        }

        [Fact]
        public void LinhaEmBrancoEhCriticada()
        {
            List<string> linhas = Exemplo();
            linhas.Insert(8, "");

            Assert.Equal(new[] { "9;" + Constantes.VALIDACAOLINHABRANCO + ";;" }, Log(linhas));
        }
    }
}
