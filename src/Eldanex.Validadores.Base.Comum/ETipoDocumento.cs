namespace Eldanex.Validadores.Base.Comum
{
    // Summary:
    //     Tipo do documento. Usado para determinar se o número de documento de uma pessoa
    //     é um CNPJ ou CPF.
    public enum ETipoDocumento
    {
        // Summary:
        //     Cadastro Nacional de Pessoa Jurídica.
        CNPJ = 1,
        // Summary:
        //     Cadastro de Pessoas Físicas.
        CPF = 2,
        // Summary:
        //     Outros tipos de documento.
        Outros = 3
    }


}
