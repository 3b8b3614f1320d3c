namespace Eldanex.Entity
{
    /// <summary>
    /// Ocorrência de um registro em relação ao seu pai na estrutura hierárquica (EstruturaHierarquia.xml)
    /// </summary>
    public enum TipoDeOcorrencia
    {
        EXATAMENTEUM,
        MAISDEUM,
        NAOEXISTENAOUMARELACAOUMPRAUM,
        EXATAMENTEUMAENTITYRELATION
    }
}
