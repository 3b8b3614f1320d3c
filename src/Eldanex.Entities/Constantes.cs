/*
 * Central strings for the validators: record codes, the field separator, and the message templates
 * that Base copies and fills with string.Format.
 */
using System;

namespace Eldanex.Entities
{
    public static class Constantes
    {
        #region Registros
        public const string Reg5200 = "5200";
        public const string Reg5600 = "5600";
        /// <summary>
        /// Same character that the 5260 validator splits lines on.
        /// </summary>
        public const char Pipe = '|';
        #endregion

        #region Mensagens de validação
        /// <summary>
        /// In the line-based templates {0} is the line number, {1} the record code, {2} the field
        /// name and {3} extra text, such as the expected type in VALIDACAOTIPOCAMPO.
        /// </summary>
        public const string VALIDACAOCAMPO = "Linha {0} - Registro {1} - Campo {2} inválido.";
        public const string VALIDACAOCAMPODESCRICAO = "Linha {0} - Registro {1} - Campo {2} - {3}";
        public const string VALIDACAOCAMPODUPLICADO = "Linha {0} - Registro {1} - Campo {2} duplicado.";
        public const string VALIDACAONUMEROCAMPOS = "Linha {0} - Registro {1} - Quantidade de campos inválida.";
        public const string VALIDACAOOBRIGATORIEDADE = "Linha {0} - Registro {1} - Campo {2} é obrigatório.";
        public const string VALIDACAOTAMANHOCAMPO = "Linha {0} - Registro {1} - Campo {2} com tamanho inválido.";
        public const string VALIDACAOTIPOCAMPO = "Linha {0} - Registro {1} - Campo {2} deve ser do tipo {3}.";
        /// <summary>
        /// This and the next two templates carry no line number; the two that follow take the
        /// record code as {0}.
        /// </summary>
        public const string VALIDACAOLINHABRANCO = "Linha em branco não é permitida no arquivo.";
        public const string VALIDACAOREGISTROSOBRIGATORIOS = "Registro {0} é obrigatório e não foi informado no arquivo.";
        public const string VALIDACAOREGISTROOCORRENCIAINCORRETA = "Registro {0} não deve ser informado para o indicador de movimento declarado no arquivo.";
        public const string VALIDACAOESTRUTURAHIERARQUICA = "Linha {0} - Registro {1} - Registro fora da estrutura hierárquica do arquivo.";
        public const string VALIDACAOOCORRENCIAUMPRAUM = "Linha {0} - Registro {1} - Registro deve ocorrer uma única vez para o registro pai.";
        public const string VALIDACAOOCORRENCIAUMREGISTRO = "Linha {0} - Registro {1} - Registro deve ocorrer uma única vez no arquivo.";
        #endregion
    }
}
