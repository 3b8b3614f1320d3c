using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Eldanex.BLL;
using Eldanex.Entity;
using Eldanex.Validadores.Base.Comum;

namespace Eldanex.Exemplo
{
    /// <summary>
    /// Exemplo de uso da biblioteca: valida ou assina um arquivo do e-CredRural
    /// </summary>
    public static class Programa
    {
        public static int Main(string[] args)
        {
            // Validators compare literals such as "0,00" and call decimal.Parse with the current
            // culture. Setting pt-BR here makes the comma the decimal separator for this thread
            // and for threads created later.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("pt-BR");

            if (args.Length == 2 && args[0] == "validar")
                return ImprimirValidacao(args[1]);
            if (args.Length == 2 && args[0] == "assinar")
                return Assinar(args[1]);

            Console.WriteLine("Uso: exemplo validar ARQUIVO | exemplo assinar ARQUIVO");
            // Exit codes are 0 for success, 1 when errors are found and 2 for wrong arguments.
            return 2;
        }

        /// <summary>
        /// Valida o arquivo: hierarquia, obrigatoriedade, cada registro e os campos cruzados, gravando o log de erros
        /// </summary>
        public static Validador ValidarArquivo(string caminhoArquivo)
        {
            Validador validador = new Validador();
            // Removes the log of an earlier run so that only this run's errors are read back.
            // File.Delete does nothing when the file is absent.
            File.Delete(validador.PathArquivoErro);

            try
            {
                validador.ValidarHierarquia(caminhoArquivo);
            }
            catch (Exception ex) when (ex is KeyNotFoundException || ex is ArgumentOutOfRangeException)
            {
                // REG desconhecido ou linha com menos de 4 caracteres: a hierarquia para nessa linha, e a validação por linha a critica abaixo
            }
            validador.ValidarObrigatoriedade(caminhoArquivo);

            ValidarRegistros(validador, File.ReadAllLines(caminhoArquivo));

            validador.ValidacaoCampos();
            validador.AddErroArquivo(validador.ListaErro);
            return validador;
        }

        /// <summary>
        /// Passa cada linha pelo validador do seu registro e grava os erros de cada registro no log; devolve esses erros
        /// </summary>
        public static List<CriticaTO> ValidarRegistros(Validador validador, IEnumerable<string> linhas)
        {
            List<CriticaTO> erros = new List<CriticaTO>();
            // These counters are passed by ref, so CriarInstanciaValidacao keeps its counts across
            // lines.
            int totalCabecalho = 0, totalRegistros = 0, totalRodape = 0, numeroLinha = 0;
            foreach (string linha in linhas)
            {
                // The line is counted before the empty-line skip, so numbers stay the 1-based
                // physical line numbers of the file.
                numeroLinha++;
                // Every line, empty ones included, goes into validador.Arquivo.
                validador.Arquivo.Add(linha);
                if (linha == "")
                    continue;

                validador.CriarInstanciaValidacao(linha, numeroLinha, ref totalCabecalho, ref totalRegistros, ref totalRodape);
                // Lines for which no record validator was created are not checked here.
                if (validador.ValidadorRegistro != null)
                {
                    validador.ValidadorRegistro.ValidaRegistro(linha, numeroLinha);
                    validador.AddErroArquivo(validador.ValidadorRegistro.ListaErro);
                    erros.AddRange(validador.ValidadorRegistro.ListaErro);
                }
            }
            return erros;
        }

        private static int ImprimirValidacao(string caminhoArquivo)
        {
            Validador validador = ValidarArquivo(caminhoArquivo);
            foreach (string linha in File.ReadAllLines(validador.PathArquivoErro))
                Console.WriteLine(linha);
            Console.WriteLine("Log de erros: " + validador.PathArquivoErro);
            return validador.ContadorErro > 0 ? 1 : 0;
        }

        private static int Assinar(string caminhoArquivo)
        {
            AssinaturaDigital assinatura = new AssinaturaDigital();
            List<string> erros = assinatura.Assinar(caminhoArquivo);
            foreach (string erro in erros)
                Console.WriteLine(erro);
            if (erros.Count > 0)
                return 1;

            Console.WriteLine(assinatura.CaminhoDoArquivoAssinado(caminhoArquivo));
            Console.WriteLine(assinatura.CaminhoDoArquivoZipado(caminhoArquivo));
            return 0;
        }
    }
}
