/*
 * Shared groundwork for the validators. Derived classes check field text with the format,
 * check-digit and code-table helpers, and report each failure through addErro, which appends a
 * CriticaTO to ListaErro. The CNPJ, CPF and access-key checks share digitoModulo11 and differ only
 * in length and maximum weight. Each instance owns its error list. The lookup tables are static
 * and shared by every instance, and that includes the country codes read lazily from a file beside
 * the assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Eldanex.Entities;
using Eldanex.Entity;

namespace Eldanex.BLL
{
    /// <summary>
    /// Base dos validadores: lista de erros, mensagens e rotinas de validação de campos
    /// </summary>
    public class Base
    {
        #region Mensagens
        /// <summary>
        /// Copies of the Constantes templates; most take the line number as {0}, the record code as
        /// {1} and the field as {2}, and being const their text is fixed at compile time.
        /// </summary>
        protected const string VALIDACAOCAMPO = Constantes.VALIDACAOCAMPO;
        protected const string VALIDACAOCAMPODESCRICAO = Constantes.VALIDACAOCAMPODESCRICAO;
        protected const string VALIDACAOCAMPODUPLICADO = Constantes.VALIDACAOCAMPODUPLICADO;
        protected const string VALIDACAONUMEROCAMPOS = Constantes.VALIDACAONUMEROCAMPOS;
        protected const string VALIDACAOOBRIGATORIEDADE = Constantes.VALIDACAOOBRIGATORIEDADE;
        protected const string VALIDACAOTAMANHOCAMPO = Constantes.VALIDACAOTAMANHOCAMPO;
        protected const string VALIDACAOTIPOCAMPO = Constantes.VALIDACAOTIPOCAMPO;
        protected const string VALIDACAOLINHABRANCO = Constantes.VALIDACAOLINHABRANCO;
        protected const string VALIDACAOREGISTROSOBRIGATORIOS = Constantes.VALIDACAOREGISTROSOBRIGATORIOS;
        protected const string VALIDACAOREGISTROOCORRENCIAINCORRETA = Constantes.VALIDACAOREGISTROOCORRENCIAINCORRETA;
        protected const string VALIDACAOESTRUTURAHIERARQUICA = Constantes.VALIDACAOESTRUTURAHIERARQUICA;
        protected const string VALIDACAOOCORRENCIAUMPRAUM = Constantes.VALIDACAOOCORRENCIAUMPRAUM;
        protected const string VALIDACAOOCORRENCIAUMREGISTRO = Constantes.VALIDACAOOCORRENCIAUMREGISTRO;
        #endregion

        #region Tabelas
        private static readonly List<string> listaUF = new List<string> { "AC", "AL", "AP", "AM", "BA", "CE", "DF", "ES", "GO", "MA", "MT", "MS", "MG", "PA", "PB", "PR", "PE", "PI", "RJ", "RN", "RS", "RO", "RR", "SC", "SP", "SE", "TO" };

        private static readonly List<string> documentosFiscaisICMS = new List<string> { "01", "1B", "02", "2D", "2E", "04", "06", "07", "08", "8B", "09", "10", "11", "13", "14", "15", "16", "17", "18", "20", "21", "22", "23", "24", "25", "26", "27", "28", "29", "30", "31", "32", "55", "57", "59", "60", "63", "65", "66", "67" };

        /// <summary>
        /// Códigos do IBGE que não seguem a regra do dígito verificador e são válidos
        /// </summary>
        private static readonly List<string> municipiosExcecao = new List<string> { "2201919", "2202251", "2201988", "2611533", "3117836", "3152131", "4305871", "5203939", "5203962" };

        /// <summary>
        /// Filled on the first validarCodigoPais call and kept for the life of the process.
        /// </summary>
        private static List<string> codigosPais;
        #endregion

        /// <summary>
        /// Each instance collects its own errors here; the setter can replace the list, and addErro
        /// then appends to whichever list is current.
        /// </summary>
        private List<CriticaTO> listaErro = new List<CriticaTO>();

        public List<CriticaTO> ListaErro
        {
            get { return listaErro; }
            set { listaErro = value; }
        }

        protected List<string> ListaUF
        {
            // Returns the static list itself, so a change made through it is seen by every
            // instance.
            get { return listaUF; }
        }

        #region addErro
        protected void addErro(int linha, string erro, string tpRegistro)
        {
            // Record-level error: the field is left null.
            addErro(linha, erro, tpRegistro, null);
        }

        protected void addErro(int linha, string erro, string tpRegistro, string campo)
        {
            CriticaTO critica = new CriticaTO();
            critica.Linha = linha;
            critica.Erro = erro;
            critica.TpRegistro = tpRegistro;
            critica.Campo = campo;
            ListaErro.Add(critica);
        }
        #endregion

        #region Validações de formato
        protected bool validarNumero(string valor)
        {
            // Digits only, any length; an empty string fails because + needs at least one digit,
            // and a null argument makes Regex.IsMatch throw.
            return Regex.IsMatch(valor, "^[0-9]+$");
        }

        protected bool validarApenasNumeroInteiro(string valor)
        {
            int numero;
            // NumberStyles.None allows no sign, spaces or separators, and values past int.MaxValue
            // fail, so "2147483648" is rejected here though validarNumero accepts it.
            return int.TryParse(valor, NumberStyles.None, CultureInfo.InvariantCulture, out numero);
        }

        protected bool validarDecimal(string valor)
        {
            // Comma as decimal separator, with no sign or grouping: "12,50" passes, while "12,"
            // and ",5" fail.
            return Regex.IsMatch(valor, "^[0-9]+(,[0-9]+)?$");
        }

        protected bool validarDataDDMMYYYY(string valor)
        {
            DateTime data;
            // Exact eight-digit format that also checks the calendar, so "31022024" fails because
            // February has no 31st.
            return DateTime.TryParseExact(valor, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data);
        }

        protected bool validarDataMMYYYY(string valor)
        {
            DateTime data;
            return DateTime.TryParseExact(valor, "MMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data);
        }
        #endregion

        #region Dígitos verificadores
        protected bool validarCNPJ(string cnpj)
        {
            // Two check digits in turn: the first from the 12 base digits, the second from those
            // 12 plus the first check digit, with weights cycling 2 to 9.
            return cnpj.Length == 14 && validarNumero(cnpj)
                && digitoModulo11(cnpj.Substring(0, 12), 9) == cnpj[12] - '0'
                && digitoModulo11(cnpj.Substring(0, 13), 9) == cnpj[13] - '0';
        }

        protected bool ValidarCPF(string cpf)
        {
            // With pesoMaximo 11 the weights never wrap: 9 digits get weights 2 to 10, and 10
            // digits get 2 to 11.
            return cpf.Length == 11 && validarNumero(cpf)
                && digitoModulo11(cpf.Substring(0, 9), 11) == cpf[9] - '0'
                && digitoModulo11(cpf.Substring(0, 10), 11) == cpf[10] - '0';
        }

        protected bool ValidarInscEstadual(string inscricao, string uf)
        {
            if (uf.Equals("SP"))
                return ValidarInscEstadualSP(inscricao);
            return false;
        }

        protected bool ValidarInscEstadualSP(string inscricao)
        {
            if (inscricao.Length != 12 || !validarNumero(inscricao))
                return false;

            // pesos9 weights the first eight digits for the check digit at index 8; pesos12
            // weights the first eleven, including that check digit, for the one at index 11.
            int[] pesos9 = { 1, 3, 4, 5, 6, 7, 8, 10 };
            int[] pesos12 = { 3, 2, 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            int soma9 = 0, soma12 = 0;
            for (int i = 0; i < pesos12.Length; i++)
            {
                if (i < pesos9.Length)
                    soma9 += (inscricao[i] - '0') * pesos9[i];
                soma12 += (inscricao[i] - '0') * pesos12[i];
            }
            // A remainder of 10 becomes 0 through the final % 10.
            return soma9 % 11 % 10 == inscricao[8] - '0' && soma12 % 11 % 10 == inscricao[11] - '0';
        }

        protected bool validarCodigoMunicipio(string codigo)
        {
            if (codigo.Length != 7 || !validarNumero(codigo))
                return false;
            // Listed codes bypass the digit rule below.
            if (municipiosExcecao.Contains(codigo))
                return true;

            int soma = 0;
            for (int i = 0; i < 6; i++)
            {
                // Weights alternate 1, 2 over the first six digits, and a two-digit product counts
                // as the sum of its digits; for "123456?" the terms are 1, 4, 3, 8, 5, 3, total
                // 24, so the last digit must be (10 - 4) % 10 = 6.
                int produto = (codigo[i] - '0') * (i % 2 == 0 ? 1 : 2);
                soma += produto / 10 + produto % 10;
            }
            return (10 - soma % 10) % 10 == codigo[6] - '0';
        }

        protected bool validarChaveAcesso(string chave)
        {
            // One check digit over the first 43 digits, with weights cycling 2 to 9.
            return chave.Length == 44 && validarNumero(chave)
                && digitoModulo11(chave.Substring(0, 43), 9) == chave[43] - '0';
        }

        /// <summary>
        /// Dígito módulo 11: pesos de 2 a pesoMaximo da direita para a esquerda, recomeçando em 2; restos 0 e 1 dão 0
        /// </summary>
        private static int digitoModulo11(string numero, int pesoMaximo)
        {
            // For "123" with pesoMaximo 9: 3*2 + 2*3 + 1*4 = 16, 16 % 11 = 5, so the digit is 11 -
            // 5 = 6.
            int soma = 0, peso = 2;
            for (int i = numero.Length - 1; i >= 0; i--)
            {
                soma += (numero[i] - '0') * peso;
                peso = peso == pesoMaximo ? 2 : peso + 1;
            }
            int resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }
        #endregion

        #region Tabelas de códigos
        protected bool validarCodigoPais(string codigo)
        {
            if (codigosPais == null)
            {
                // The table is read from beside the executing assembly, not from the working
                // directory; if reading throws, codigosPais stays null and the next call tries
                // again.
                string tabela = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "paises-bacen.txt");
                // File lines are trimmed and blank or #-prefixed lines dropped, but the argument
                // is not trimmed, so it must match a line exactly.
                codigosPais = File.ReadAllLines(tabela).Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")).ToList();
            }
            return codigosPais.Contains(codigo);
        }

        protected bool pesquisarVersaoLeiaute(string versao)
        {
            return versao.Equals("01");
        }

        protected bool pesquisarFinalidadeArquivo(string finalidade)
        {
            return finalidade.Equals("00") || finalidade.Equals("01");
        }

        protected bool pesquisarDocumentosFiscaisICMS(string tipoDocumento)
        {
            // Codes are compared as strings, so "1" does not match "01".
            return documentosFiscaisICMS.Contains(tipoDocumento);
        }
        #endregion
    }
}
