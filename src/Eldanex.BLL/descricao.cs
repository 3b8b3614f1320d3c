/*
 * Plain data holder with two public string fields and no behavior.
 */
namespace Eldanex.BLL
{
    public class descricao
    {
        public string mun;
        public string cod;
    }
}
