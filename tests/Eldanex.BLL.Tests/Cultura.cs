using System.Globalization;
using System.Runtime.CompilerServices;

namespace Eldanex.BLL.Tests
{
    internal static class Cultura
    {
        /// <summary>
        /// O código da biblioteca lê números e datas na cultura corrente: os testes correm em pt-BR, como o programa
        /// </summary>
        [ModuleInitializer]
        internal static void DefinirPtBr()
        {
            // Runs at module load, before any test, for every thread without its own culture.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("pt-BR");
        }
    }
}
