// Stand-in for an ICP-Brasil certificate authority (see AutoridadeCertificadora.cs): issues a certificate with
// the policy OID given (A1 unless told otherwise), installs it for the current user and serves the revocation
// list on 127.0.0.1 until Ctrl+C or SIGTERM, then removes what it installed.
//   dotnet run --project stubs/AutoridadeCertificadora -- [PORTA=8089] [POLITICA=2.16.76.1.2.1.1]
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Eldanex.Stubs;

int porta = args.Length > 0 ? int.Parse(args[0]) : 8089;
string politica = args.Length > 1 ? args[1] : AutoridadeCertificadora.PoliticaA1;

using (AutoridadeCertificadora autoridade = new AutoridadeCertificadora(porta))
using (ManualResetEventSlim parar = new ManualResetEventSlim())
using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, contexto => { contexto.Cancel = true; parar.Set(); }))
using (PosixSignalRegistration.Create(PosixSignal.SIGINT, contexto => { contexto.Cancel = true; parar.Set(); }))
{
    X509Certificate2 certificado = autoridade.Emitir(politica);
    autoridade.Instalar(certificado);
    Console.WriteLine("Autoridade: " + autoridade.Raiz.Subject);
    Console.WriteLine("Certificado instalado: " + certificado.Subject + " - válido até " + certificado.NotAfter.ToString("dd/MM/yyyy"));
    Console.WriteLine("Lista de revogados em http://127.0.0.1:" + porta + "/ - Ctrl+C para parar");
    parar.Wait();
}
