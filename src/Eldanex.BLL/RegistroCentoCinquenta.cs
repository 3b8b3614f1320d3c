/*
 * Validates one 0150 participant line split on the pipe character. It calls addErro for every rule
 * broken rather than stopping at the first, and only a wrong field count ends the check early.
 * Most address and document rules depend on COD_PAIS: for 01058 they require and check the fields,
 * while for a valid other code most of those fields must be empty. The emitter comparisons read
 * Registro0000, and the duplicate check reads the list given to the constructor, so both must be
 * supplied before ValidaRegistro runs.
 */
using Eldanex.BLL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Eldanex.BLL
{
    public class RegistroCentoCinquenta : BaseRegistro, IValidaRegistro
    {
        /// <summary>
        /// Holds the 0150 lines of the file, used only to count COD_PART duplicates.
        /// </summary>
        private List<string> listaRegistro;
        /// <summary>
        /// Holds the emitter line; its pipe-separated positions 5, 6 and 7 are compared with this
        /// line's NOME, CNPJ/CPF and IE.
        /// </summary>
        private string registro0000;

        public RegistroCentoCinquenta(List<string> listaRegistro150)
        {
            this.listaRegistro = listaRegistro150;
        }

        public string Registro0000
        {
            get { return registro0000; }
            set { registro0000 = value; }
        }

        public void ValidaRegistro(string _line, int _nLine)
        {
            string[] registro = _line.Split('|');
            string pattern;
            Regex regex;
            bool codPaisValido = true;


            // Fields are read from positions 1 to 12, and exactly 14 parts are required. A line
            // with a missing or extra pipe gets a single count error and no field checks.
            if (registro.Length != 14)
            {
                addErro(_nLine, String.Format(VALIDACAONUMEROCAMPOS, _nLine, "0150", null), "0150");

                return;
            }

            #region Validações para o campo COD_PART
            //Verificação se o campo é vázio
            if (registro[1].Trim().Equals(""))
            {
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0150", "COD_PART"), "0150", "COD_PART");
            }
            else
            //Verifica se o tamanho do campo é maior que o permitido pelo EFD
            if (registro[1].Length > 18)
            {
                addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0150", "COD_PART"), "0150", "COD_PART");
            }
            else
            {
                //Verificação se o campo tem algum caractere diferente de numérico
                pattern = "^(\\d{" + registro[1].Length + "})$";
                regex = new Regex(pattern);

                if (!regex.IsMatch(registro[1]))
                {
                    addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "0150", "COD_PART"), "0150", "COD_PART");
                }
                else
                {
                    //Verifica se registro não tem código duplicado
                    if (listaRegistro.Count(p => p.Split('|').Length > 1 && p.Split('|')[1].ToString().Equals(registro[1])) > 1)
                    {
                        addErro(_nLine, String.Format(VALIDACAOCAMPODESCRICAO, _nLine, "0150", "COD_PART", "Registro duplicado."), "0150", "COD_PART");
                    }
                }
            }

            #endregion

            #region Validações para o campo NOME
            if (registro[2].Trim().Equals(""))
            {
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0150", "NOME"), "0150", "NOME");
            }
            else
            if (registro[4].ToString() == Registro0000.Split('|')[6])
            {
                if (registro[2].ToString() != Registro0000.Split('|')[5])
                {
                    addErro(_nLine, String.Format(VALIDACAOCAMPODESCRICAO, _nLine, "0150", "NOME", "O Nome deve ser igual a declarada no Emitente."), "0150", "NOME");
                }
            }
            #endregion

            #region Validações para o campo COD_PAIS
            // codPaisValido stays true only for a filled five-character code accepted by
            // validarCodigoPais. The foreign-country checks below test it, so an invalid country
            // code does not also raise an error for every filled address field.
            codPaisValido = true;
            if (registro[3].Trim() == "")
            {
                codPaisValido = false;
                addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0150", "COD_PAIS"), "0150", "COD_PAIS");
            }
            else
            if (registro[3].Length != 5)
            {
                codPaisValido = false;
                addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0150", "COD_PAIS"), "0150", "COD_PAIS");
            }
            else if (!validarCodigoPais(registro[3]))
            {
                codPaisValido = false;
                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "0150", "COD_PAIS"), "0150", "COD_PAIS");
            }
            #endregion


            #region Validações para o campo CNPJ
            // A document is accepted when it passes either the CNPJ check or the CPF check, after
            // its length is limited to 14 or 11 characters.
            if (registro[3] == "01058") //Verificação se é BRASIL
            {
                if (registro[4].Trim() == "")
                {
                    addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0150", "CNPJ/CPF"), "0150", "CNPJ/CPF");
                }
                else
                if (registro[4].Length != 14 && registro[4].Length != 11)
                {
                    addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0150", "CNPJ/CPF"), "0150", "CNPJ/CPF");
                }
                else
                if ((!validarCNPJ(registro[4]) && !ValidarCPF(registro[4])))
                {
                    addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "0150", "CNPJ/CPF"), "0150", "CNPJ/CPF");
                }
            }
            else
            if (registro[4] != "" && codPaisValido == true)
            {
                addErro(_nLine, "Linha " + _nLine + " - Registro 0150 - Código do País do Exterior. Campo CNPJ/CPF não deve ser preenchido.", "0150", "CNPJ/CPF");
            }
            #endregion

            #region Validações para o campo IE
            if (registro[3] == "01058") //Verificação se é BRASIL
            {
                // When the participant carries the emitter's CNPJ/CPF, the IE must equal the
                // emitter's, whatever the UF.
                if (registro[4].ToString() == Registro0000.Split('|')[6])
                {
                    if (registro[5].ToString() != Registro0000.Split('|')[7])
                    {
                        addErro(_nLine, String.Format(VALIDACAOCAMPODESCRICAO, _nLine, "0150", "IE", "A Inscrição Estadual deve ser igual a declarada no Emitente."), "0150", "IE");
                    }
                }

                // The remaining IE rules apply only to UF SP. A filled IE is rejected when the
                // document is not a valid CNPJ, otherwise a filled IE goes through
                // ValidarInscEstadual, and an empty IE always passes.
                if (registro[6] == "SP")
                {
                    if ((!validarCNPJ(registro[4])) && !string.IsNullOrEmpty(registro[5]))
                    {
                        addErro(_nLine, String.Format(VALIDACAOCAMPODESCRICAO, _nLine, "0150", "IE", "Inscrição Estadual não deve ser informado."), "0150", "IE");
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(registro[5]))
                        {
                            if (!ValidarInscEstadual(registro[5], registro[6]))
                                addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "0150", "IE"), "0150", "IE");
                        }
                    }
                }
            }
            else
            if (registro[5] != "" && codPaisValido == true)
            {
                addErro(_nLine, "Linha " + _nLine + " - Registro 0150 - Código do País do Exterior. Campo IE não deve ser preenchido.", "0150", "IE");
            }
            #endregion

            #region Validações para o campo UF
            // UF, CEP and COD_MUN follow the same chain for Brazil: required, then exact length
            // (2, 8 and 7), then a content check, stopping at the first failure.
            if (registro[3] == "01058") //Verificação se é BRASIL
            {
                if (registro[6].Trim() == "")
                {

                    addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0150", "UF"), "0150", "UF");
                }
                else
                if (registro[6].Length != 2)
                {
                    addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0150", "UF"), "0150", "UF");
                }
                else
                if (!ListaUF.Contains(registro[6]))
                {
                    addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "0150", "UF"), "0150", "UF");
                }
            }
            else
            if (registro[6] != "" && codPaisValido == true)
            {
                addErro(_nLine, "Linha " + _nLine + " - Registro 0150 - Código do País do Exterior. Campo UF não deve ser preenchido.", "0150", "UF");
            }
            #endregion

            #region Validações para o campo CEP
            if (registro[3] == "01058") //Verificação se é BRASIL
            {
                if (registro[7].Trim() == "")
                {
                    addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0150", "CEP"), "0150", "CEP");
                }
                else
                if (registro[7].Length != 8)
                {
                    addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0150", "CEP"), "0150", "CEP");
                }
                else
                if (!validarNumero(registro[7]))
                {
                    addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "0150", "CEP"), "0150", "CEP");
                }
            }
            else
            if (registro[7] != "" && codPaisValido == true)
            {
                addErro(_nLine, "Linha " + _nLine + " - Registro 0150 - Código do País do Exterior. Campo CEP não deve ser preenchido.", "0150", "CEP");
            }
            #endregion

            #region Validações para o campo END
            // For Brazil, END is only required to be filled, with no length or content check.
            if (registro[3] == "01058") //Verificação se é BRASIL
            {
                if (registro[8].Trim() == "")
                {
                    addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0150", "END"), "0150", "END");
                }

            }
            else
            if (registro[8] != "" && codPaisValido == true)
            {
                addErro(_nLine, "Linha " + _nLine + " - Registro 0150 - Código do País do Exterior. Campo END não deve ser preenchido.", "0150", "END");
            }
            #endregion

            #region Validações para o campo NUM
            // NUM, COMPL and BAIRRO have no rule for Brazil; for a valid foreign country code they
            // only have to be empty.
            if (registro[3] != "01058") //Verificação se é BRASIL
            {
                if (registro[9] != "" && codPaisValido == true)
                    addErro(_nLine, "Linha " + _nLine + " - Registro 0150 - Código do País do Exterior. Campo NUM não deve ser preenchido.", "0150", "NUM");

            }
            #endregion

            #region Validações para o campo COMPL
            if (registro[3] != "01058") //Verificação se é BRASIL
            {
                if (registro[10] != "" && codPaisValido == true)
                    addErro(_nLine, "Linha " + _nLine + " - Registro 0150 - Código do País do Exterior. Campo COMPL não deve ser preenchido.", "0150", "COMPL");
            }
            #endregion

            #region Validações para o campo BAIRRO
            if (registro[3] != "01058") //Verificação se é BRASIL
            {
                if (registro[11] != "" && codPaisValido == true)
                    addErro(_nLine, "Linha " + _nLine + " - Registro 0150 - Código do País do Exterior. Campo BAIRRO não deve ser preenchido.", "0150", "BAIRRO");
            }
            #endregion

            #region Validações para o campo COD_MUN
            if (registro[3] == "01058") //Verificação se è BRASIL
            {
                if (registro[12].Trim() == "")
                {
                    addErro(_nLine, String.Format(VALIDACAOOBRIGATORIEDADE, _nLine, "0150", "COD_MUN"), "0150", "COD_MUN");
                }
                else
                if (registro[12].Length != 7)
                {
                    addErro(_nLine, String.Format(VALIDACAOTAMANHOCAMPO, _nLine, "0150", "COD_MUN"), "0150", "COD_MUN");
                }
                else
                if (!(validarCodigoMunicipio(registro[12])))
                {
                    addErro(_nLine, String.Format(VALIDACAOCAMPO, _nLine, "0150", "COD_MUN"), "0150", "COD_MUN");
                }
            }
            else
            if (registro[12] != "" && codPaisValido == true)
            {
                addErro(_nLine, "Linha " + _nLine + " - Registro 0150 - Código do País do Exterior. Campo COD_MUN não deve ser preenchido.", "0150", "COD_MUN");
            }
            #endregion
        }
    }
}
