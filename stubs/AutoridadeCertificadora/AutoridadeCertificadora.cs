// Stand-in for an ICP-Brasil certificate authority, so that signing can be tried and tested here. Each
// instance makes a test root authority with a name of its own (.NET caches revocation lists by issuer and
// address), issues certificates with their keys carrying the ICP-Brasil policy OID it is given and, as real
// ones do, the holder's CNPJ (e-CNPJ) or birth date and CPF (e-CPF) as an other name, puts the
// root into the current user's Root store and the certificates into the current user's My store, and
// serves its revocation list on http://127.0.0.1:PORTA/ until disposed, when it removes what it installed.
using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Eldanex.Stubs
{
    public sealed class AutoridadeCertificadora : IDisposable
    {
        public const string PoliticaA1 = "2.16.76.1.2.1.1";
        public const string OutroNomeCpf = "2.16.76.1.3.1";
        public const string OutroNomeCnpj = "2.16.76.1.3.3";

        private readonly X509Certificate2 raiz;
        private readonly string enderecoLista;
        private readonly HttpListener servidor = new HttpListener();
        private readonly CertificateRevocationListBuilder listaRevogados = new CertificateRevocationListBuilder();
        private readonly List<X509Certificate2> instalados = new List<X509Certificate2>();
        private int numeroLista;

        public AutoridadeCertificadora(int porta)
        {
            enderecoLista = "http://127.0.0.1:" + porta + "/";
            CertificateRequest pedido = new CertificateRequest("CN=AC Raiz de Teste ICP-Brasil " + Guid.NewGuid().ToString("N"), RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            pedido.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            pedido.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            pedido.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(pedido.PublicKey, false));
            raiz = pedido.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));

            servidor.Prefixes.Add(enderecoLista);
            servidor.Start();
            Task.Run(Servir);
        }

        public X509Certificate2 Raiz
        {
            get { return raiz; }
        }

        /// <summary>
        /// Emite um certificado com chave para assinatura, com a política ICP-Brasil informada e, no nome alternativo,
        /// o CNPJ do titular (e-CNPJ) ou a data de nascimento e o CPF (e-CPF)
        /// </summary>
        public X509Certificate2 Emitir(string politica, string outroNome = OutroNomeCnpj)
        {
            RSA chave = RSA.Create(2048);
            // Every certificate gets the same subject name whoever it is issued for, unlike a real
            // ICP-Brasil authority, which names the holder.
            CertificateRequest pedido = new CertificateRequest("CN=PRODUTOR RURAL DE TESTE, OU=" + politica + ", O=ICP-Brasil", chave, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            pedido.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            pedido.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation, true));
            pedido.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(raiz, true, false));
            pedido.CertificateExtensions.Add(CertificateRevocationListBuilder.BuildCrlDistributionPointExtension(new[] { enderecoLista + "lista.crl" }));

            AsnWriter politicas = new AsnWriter(AsnEncodingRules.DER);
            using (politicas.PushSequence())
            using (politicas.PushSequence())
                politicas.WriteObjectIdentifier(politica);
            pedido.CertificateExtensions.Add(new X509Extension("2.5.29.32", politicas.Encode(), false));

            AsnWriter nomeAlternativo = new AsnWriter(AsnEncodingRules.DER);
            using (nomeAlternativo.PushSequence())
            using (nomeAlternativo.PushSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)))
            {
                nomeAlternativo.WriteObjectIdentifier(outroNome);
                using (nomeAlternativo.PushSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)))
                    nomeAlternativo.WriteOctetString(Encoding.ASCII.GetBytes(outroNome == OutroNomeCpf ? "0101198012345678909" : "11222333000181"));
            }
            pedido.CertificateExtensions.Add(new X509Extension("2.5.29.17", nomeAlternativo.Encode(), false));

            byte[] serie = RandomNumberGenerator.GetBytes(16);
            serie[0] &= 0x7F;
            using (X509Certificate2 publico = pedido.Create(raiz, DateTimeOffset.UtcNow.AddHours(-1), DateTimeOffset.UtcNow.AddYears(1), serie))
                return publico.CopyWithPrivateKey(chave);
        }

        /// <summary>
        /// Põe a raiz no repositório Root e o certificado no repositório My do usuário
        /// </summary>
        public void Instalar(X509Certificate2 certificado)
        {
            if (instalados.Count == 0)
                Adicionar(StoreName.Root, raiz);
            Adicionar(StoreName.My, certificado);
        }

        public void Revogar(X509Certificate2 certificado)
        {
            lock (listaRevogados)
                listaRevogados.AddEntry(certificado, DateTimeOffset.UtcNow.AddMinutes(-1));
        }

        public void Dispose()
        {
            servidor.Close();
            foreach (X509Certificate2 certificado in instalados)
            {
                using (X509Store repositorio = new X509Store(certificado == raiz ? StoreName.Root : StoreName.My, StoreLocation.CurrentUser))
                {
                    repositorio.Open(OpenFlags.ReadWrite);
                    repositorio.Remove(certificado);
                }
            }
            instalados.Clear();
        }

        private void Adicionar(StoreName nome, X509Certificate2 certificado)
        {
            using (X509Store repositorio = new X509Store(nome, StoreLocation.CurrentUser))
            {
                repositorio.Open(OpenFlags.ReadWrite);
                repositorio.Add(certificado);
            }
            instalados.Add(certificado);
        }

        private async Task Servir()
        {
            while (servidor.IsListening)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = await servidor.GetContextAsync();
                }
                catch (Exception) when (!servidor.IsListening)
                {
                    return;
                }

                byte[] lista;
                lock (listaRevogados)
                    lista = listaRevogados.Build(raiz, ++numeroLista, DateTimeOffset.UtcNow.AddMinutes(5), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                contexto.Response.ContentType = "application/pkix-crl";
                contexto.Response.OutputStream.Write(lista, 0, lista.Length);
                contexto.Response.Close();
            }
        }
    }
}
