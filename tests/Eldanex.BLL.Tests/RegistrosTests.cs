/*
 * Tests for the record validation, run line by line through Programa.ValidarRegistros with a fresh
 * Validador per call. Each test compares the full ordered error list with the expected list, so
 * both missing messages and extra messages fail. The helpers build the expected text from the same
 * Constantes templates the validator uses, with 1-based line numbers. Later lines are checked
 * against state kept from earlier ones, such as the 0000 period, 0150 participants, 0300 goods and
 * the enclosing 5200 document, so the order of the lines in each case matters.
 */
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
    /// Cada linha passa por Validador.CriarInstanciaValidacao e ValidadorRegistro.ValidaRegistro, como no programa
    /// </summary>
    [Collection("Log de erros")]
    public class RegistrosTests
    {
        /// <summary>
        /// Sample file copied next to the test binaries under Dados. It is internal so other tests
        /// in the assembly can read it too.
        /// </summary>
        internal static readonly string Exemplo = Path.Combine(AppContext.BaseDirectory, "Dados", "ecredrural-exemplo.txt");

        /// <summary>
        /// Valid header with period 012025. The date tests measure their entry and exit dates
        /// against this period.
        /// </summary>
        private const string Reg0000 = "0000|PRODCRED|01|00|012025|PRODUTOR RURAL EXEMPLO|11222333000181|110042490114";
        /// <summary>
        /// Valid participant with code 1. Later 0150 lines that reuse code 1 are reported as
        /// duplicates.
        /// </summary>
        private const string Reg0150 = "0150|1|FORNECEDOR EXEMPLO LTDA|01058|44555666000181|123456785004|SP|01001000|RUA DO COMERCIO|100||CENTRO|3550308|";
        /// <summary>
        /// Keys that raise no errors when used as shown. The tests replace the 44th character to
        /// break the check digit, or repeat a key to trigger the duplicate rule.
        /// </summary>
        private const string ChaveA = "35250111222333000181550010000001231000001230";
        private const string ChaveB = "35250144555666000181550010000004561000004562";
        private const string ChaveC = "35250111222333000181550010000004011000004017";

        /// <summary>
        /// Erros de cada registro e, depois, os do próprio Validador
        /// </summary>
        private static List<string> Erros(params string[] linhas)
        {
            // A new instance on each call, so keys, codes and periods seen in one test never reach
            // another.
            Validador validador = new Validador();
            // Record errors come first, in line order.
            List<string> erros = Programa.ValidarRegistros(validador, linhas).Select(e => e.Erro).ToList();
            // Whole-file errors from the validator, such as the block totals, are added after all
            // record errors.
            erros.AddRange(validador.ListaErro.Select(e => e.Erro));
            return erros;
        }

        private static string Campo(int linha, string registro, string campo)
        {
            // The expected text uses the same template as the validator, so a change to the
            // message wording does not break the tests.
            return String.Format(Constantes.VALIDACAOCAMPO, linha, registro, campo);
        }

        private static string Descricao(int linha, string registro, string campo, string descricao)
        {
            return String.Format(Constantes.VALIDACAOCAMPODESCRICAO, linha, registro, campo, descricao);
        }

        private static string NumeroCampos(int linha, string registro)
        {
            return String.Format(Constantes.VALIDACAONUMEROCAMPOS, linha, registro);
        }

        private static string Duplicado(int linha, string registro, string campo)
        {
            return String.Format(Constantes.VALIDACAOCAMPODUPLICADO, linha, registro, campo);
        }

        [Fact]
        public void ExemploNaoTemErroEmNenhumTipoDeRegistro()
        {
            // Every line must have at least 4 characters, or Substring throws before validation
            // starts.
            string[] linhas = File.ReadAllLines(Exemplo);

            // Confirms the sample file covers 22 distinct record types, so the empty result below
            // exercises each of them.
            Assert.Equal(22, linhas.Select(l => l.Substring(0, 4)).Distinct().Count());
            Assert.Empty(Erros(linhas));
        }

        [Fact]
        public void Registro0000ConfereDigitosDoCnpjEDaIeEPeriodoDesde2012()
        {
            // Period 122011 is before 01/2012, and the last digit of the CNPJ and of the IE is
            // changed from 1 to 2 and from 4 to 5. Each field is therefore reported once, in field
            // order.
            Assert.Equal(new[]
            {
                Descricao(1, "0000", "PERIODO", "Período informado deve ser igual ou maior que 01/2012."),
                Campo(1, "0000", "CNPJ"),
                Campo(1, "0000", "IE")
            }, Erros("0000|PRODCRED|01|00|122011|PRODUTOR RURAL EXEMPLO|11222333000182|110042490115"));
        }

        [Fact]
        public void Registro0150ConferePaisMunicipioDocumentoEParticipanteRepetido()
        {
            Assert.Equal(new[]
            {
                Campo(3, "0150", "COD_PAIS"),
                Campo(4, "0150", "COD_MUN"),
                Campo(5, "0150", "CNPJ/CPF"),
                Descricao(6, "0150", "COD_PART", "Registro duplicado.")
            }, Erros(Reg0000,
                     Reg0150,
                     "0150|3|IMPORTADORA|99999||||||||||",
                     "0150|4|FORNECEDOR B|01058|44555666000181|123456785004|SP|01001000|RUA|1||CENTRO|3550307|",
                     "0150|5|JOAO|01058|12345678900||SP|13010000|ESTRADA|1||RURAL|3509502|",
                     "0150|1|FORNECEDOR C|01058|44555666000181|123456785004|GO|74000000|RUA|2||CENTRO|5203939|"));
        }

        [Fact]
        public void Registro0300NaoRepeteMercadoriaNemNcmInformado()
        {
            Assert.Equal(new[]
            {
                Duplicado(2, "0300", "COD_MERC"),
                Duplicado(3, "0300", "COD_NCM")
            }, Erros("0300|1|10019900", "0300|1|10019100", "0300|2|10019900", "0300|3|", "0300|4|"));
        }

        [Fact]
        public void RegistroIncompletoEhCriticadoSemPararOsSeguintes()
        {
            // Each short line (2, 4, 6, 10, 14) is followed by complete lines that produce no
            // errors. This shows that a field-count error does not stop or skew the lines that
            // follow.
            Assert.Equal(new[]
            {
                NumeroCampos(2, "0150"),
                NumeroCampos(4, "0300"),
                NumeroCampos(6, "5200"),
                NumeroCampos(10, "5400"),
                NumeroCampos(14, "5600")
            }, Erros(Reg0000,
                     "0150",
                     Reg0150,
                     "0300",
                     "0300|1|10019900",
                     "5200|0|05012025",
                     "5200|0|05012025|01|001|123|1|10012025|1000,00|1000,00|180,00|",
                     "5200|0|05012025|31|001|201|1|10012025|1000,00|0,00|0,00|" + ChaveA,
                     "5220|1101|1|10,00|1000,00|1000,00|18,00",
                     "5400|15012025",
                     "5400|15012025|01|001|456|1|20012025|500,00|500,00|90,00|",
                     "5400|15012025|31|001|301|1|20012025|500,00|0,00|0,00|" + ChaveB,
                     "5440|5101|1|5,00|500,00|500,00|18,00|90,00",
                     "5600|25012025",
                     "5600|25012025|01|001|789|1|300,00|300,00|54,00|",
                     "5600|25012025|31|001|401|1|300,00|0,00|0,00|" + ChaveC,
                     "5640|5102|1|3,00|300,00|300,00|18,00|54,00"));
        }

        [Fact]
        public void ItensExigemMercadoriaDo0300EAliquotaAte25()
        {
            const string aliquota = "Alíquota do ICMS não pode ser superior a 25,00%.";

            Assert.Equal(new[]
            {
                Descricao(2, "5220", "COD_MERC", "Código da Mercadoria não informado no registro 0300, campo 02"),
                Descricao(2, "5220", "ALIQ_ICMS", aliquota),
                Descricao(4, "5440", "COD_MERC", "Código da Mercadoria não informado no registro 0300, campo 02"),
                Descricao(4, "5440", "ALIQ_ICMS", aliquota),
                Descricao(5, "5640", "COD_MERC", "Código da Mercadoria não foi informado no registro 0300, campo 02"),
                Descricao(5, "5640", "ALIQ_ICMS", aliquota)
            }, Erros("0300|1|10019900",
                     "5220|1101|9|10,00|1000,00|1000,00|25,01",
                     "5220|1101|1|10,00|1000,00|1000,00|25,00",
                     "5440|5101|9|5,00|500,00|500,00|26,00|90,00",
                     "5640|5102|9|3,00|300,00|300,00|30,00|54,00"));
        }

        [Fact]
        public void Registro5220ComCfop1604ExigeDocumento31ECamposZerados()
        {
            Assert.Equal(new[]
            {
                Descricao(4, "5220", "CFOP", "Para registro de apropriação de créditos de bens do ativo imobilizado (CFOP 1.604), declarar no campo 04 (TIP_DOC) do registro 5200 o código chave 31."),
                Descricao(4, "5220", "COD_MERC", "Para registro de apropriação de créditos de bens do ativo imobilizado (CFOP 1.604), o campo 03 (COD_MERC) não deve ser informado."),
                Descricao(4, "5220", "QTDE_ENT", "Para códigos de CFOP 1.306, 1.356, 1.604, 2.306, 2.356 e 3.356 o campo 04 (QTDE_ENT) não deve ser informado."),
                Descricao(4, "5220", "V_ENT", "Para código de CFOP 1.604 o campo 05 (V_ENT) deve ser informado com 0,00."),
                Descricao(4, "5220", "V_BC_ICMS", "Para código de CFOP 1.604 o campo 06 (V_BC_ICMS) deve ser informado com 0,00."),
                Descricao(4, "5220", "ALIQ_ICMS", "Para código de CFOP 1.604 o campo 07 (ALIQ_ICMS) deve ser informado com 0,00.")
            }, Erros(Reg0000,
                     Reg0150,
                     "5200|0|05012025|01|001|123|1|10012025|1000,00|1000,00|180,00|",
                     "5220|1604|1|5,00|10,00|10,00|18,00",
                     "5200|0|05012025|31|001|124|1|10012025|1000,00|0,00|0,00|" + ChaveA,
                     "5220|1604|||0,00|0,00|0,00"));
        }

        [Fact]
        public void ChaveDeAcessoConfereDigitoENaoSeRepete()
        {
            // For each record type, the second line repeats the key and the third replaces its
            // last character. The third is reported only for the check digit, not as a repeat.
            Assert.Equal(new[]
            {
                Duplicado(4, "5200", "Chave Acesso"),
                Campo(5, "5200", "CHAVE_ACESSO"),
                Duplicado(7, "5400", "CHAVE_ACESSO"),
                Campo(8, "5400", "CHAVE_ACESSO"),
                Duplicado(10, "5600", "CHAVE_ACESSO"),
                Campo(11, "5600", "CHAVE_ACESSO")
            }, Erros(Reg0000,
                     Reg0150,
                     "5200|0|05012025|31|001|201|1|10012025|1000,00|0,00|0,00|" + ChaveA,
                     "5200|0|05012025|31|001|202|1|10012025|1000,00|0,00|0,00|" + ChaveA,
                     "5200|0|05012025|31|001|203|1|10012025|1000,00|0,00|0,00|" + ChaveA.Substring(0, 43) + "1",
                     "5400|15012025|31|001|301|1|20012025|500,00|0,00|0,00|" + ChaveB,
                     "5400|15012025|31|001|302|1|20012025|500,00|0,00|0,00|" + ChaveB,
                     "5400|15012025|31|001|303|1|20012025|500,00|0,00|0,00|" + ChaveB.Substring(0, 43) + "3",
                     "5600|25012025|31|001|401|1|300,00|0,00|0,00|" + ChaveC,
                     "5600|25012025|31|001|402|1|300,00|0,00|0,00|" + ChaveC,
                     "5600|25012025|31|001|403|1|300,00|0,00|0,00|" + ChaveC.Substring(0, 43) + "8"));
        }

        [Fact]
        public void DatasDeEntradaESaidaConferemPeriodoDo0000()
        {
            Assert.Equal(new[]
            {
                Descricao(3, "5200", "DT_E", "Data de Entrada informada no registro 08 deve ser igual ao período de referência informado no Registro 0000, Campo 05."),
                Descricao(4, "5200", "DT_E", "Data de Entrada informada no registro 08 deve ser menor ao período de referência informado no Registro 0000, Campo 05."),
                Descricao(5, "5200", "DT_E", "Data de Entrada não pode ser inferior a Data de Emissão."),
                Descricao(6, "5400", "DT_S", "Não é permitido nesse campo data de emissão cuja mês/ano seja superior ao período informado no registro 0000, Campo 05."),
                Descricao(7, "5400", "DT_S", "Não é permitido nesse campo que a data de saída seja inferior à data de emissão.")
            }, Erros(Reg0000,
                     Reg0150,
                     "5200|0|05012025|01|001|501|1|10022025|1000,00|1000,00|180,00|",
                     "5200|1|05012025|01|001|502|1|10012025|1000,00|1000,00|180,00|",
                     "5200|0|15012025|01|001|503|1|10012025|1000,00|1000,00|180,00|",
                     "5400|15012025|01|001|601|1|05022025|500,00|500,00|90,00|",
                     "5400|15012025|01|001|602|1|10012025|500,00|500,00|90,00|"));
        }

        [Fact]
        public void TotaisDeLinhasConferemOsBlocosEOArquivo()
        {
            // Each total is moved by one line, up or down. If the sample file lacks one of these
            // exact lines, it passes through unchanged and its expected error does not appear.
            string[] linhas = File.ReadAllLines(Exemplo).Select(l =>
                l == "0990|5" ? "0990|6" : l == "5990|13" ? "5990|12" : l == "9990|24" ? "9990|25" : l == "9999|44" ? "9999|43" : l).ToArray();

            // These messages carry no line number, so they come from the whole-file checks
            // appended last.
            Assert.Equal(new[]
            {
                "Erro de validação para o  bloco 0. O registro  0990  é obrigatório e deve informar exatatamente o mesmo número de linhas constantes do bloco 0.",
                "Erro de validação para o  bloco 5. O registro  5990  é obrigatório e deve informar exatatamente o mesmo número de linhas constantes do bloco 5.",
                "Erro de validação para o  bloco 9. O registro  9990  é obrigatório e deve informar exatatamente o mesmo número de linhas constantes do bloco 9.",
                "O registro  9999  é obrigatório e deve informar exatamente o mesmo número de linhas constantes no arquivo."
            }, Erros(linhas));
        }

        [Fact]
        public void Registros5260E5480ConferemAsDatas()
        {
            // Field 1 is checked as the issue date and field 4 as the entry or exit date. 31022025
            // and 32012025 are rejected as impossible dates. The messages have no line or record
            // prefix.
            Assert.Equal(new[]
            {
                "Data de Entrada não pode ser menor que a Data de Emissão !",
                "Data de Entrada inválida !",
                "Data de Saída não pode ser menor que a Data de Emissão !",
                "Data de Emissão inválida !"
            }, Erros("5260|15012025||124|10012025|",
                     "5260|05012025||125|31022025|",
                     "5480|25012025||457|20012025|",
                     "5480|32012025||458|20012025|"));
        }

        [Fact]
        public void CamposConferemFormatosETabelas()
        {
            Assert.Equal(new[]
            {
                Campo(1, "0000", "COD-VER"),
                Campo(1, "0000", "COD_FIN"),
                Campo(1, "0000", "PERIODO"),
                Campo(4, "5200", "TIP_DOC"),
                Campo(5, "5240", "UF"),
                Campo(6, "5460", "DT_VCTO"),
                Campo(7, "5800", "VL_CRED")
            }, Erros("0000|PRODCRED|02|02|132025|PRODUTOR RURAL EXEMPLO|11222333000181|110042490114",
                     Reg0000,
                     Reg0150,
                     "5200|0|05012025|99|001|123|1|10012025|1000,00|1000,00|180,00|",
                     "5240|0|XX|123456||100,00|20012025|20012025|100,00",
                     "5460|0|SP|654321||50,00|30022025|20012025|50,00",
                     "5800|1.000,00|CREDITO"));
        }

        [Fact]
        public void RegistroDesconhecidoEhCriticadoPeloValidador()
        {
            // An unknown record type is reported against the REG field. The null record argument
            // formats as an empty string in the template.
            Assert.Equal(new[] { Campo(1, null, "REG") }, Erros("1234|X"));
        }
    }
}
