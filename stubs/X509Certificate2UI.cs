// Stand-in for the Windows certificate dialog, X509Certificate2UI (System.Windows.Extensions), which throws
// PlatformNotSupportedException off Windows. Compiled into Eldanex.BLL only when it is not built on Windows.
// It lists the certificates on the console, numbered, and reads the chosen number; an empty or unknown
// answer chooses none.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Eldanex.Validadores.Base.Comum
{
    internal static class X509Certificate2UI
    {
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificados, string titulo, string mensagem, X509SelectionFlag flag)
        {
            Console.WriteLine(titulo);
            Console.WriteLine(mensagem);
            for (int i = 0; i < certificados.Count; i++)
                Console.WriteLine((i + 1) + " - " + certificados[i].Subject + " - válido até " + certificados[i].NotAfter.ToString("dd/MM/yyyy"));
            Console.Write("Número do certificado: ");

            X509Certificate2Collection selecionados = new X509Certificate2Collection();
            int numero;
            if (int.TryParse(Console.ReadLine(), out numero) && numero >= 1 && numero <= certificados.Count)
                selecionados.Add(certificados[numero - 1]);
            return selecionados;
        }
    }
}
