/*
 * Exercises AssinaturaDigital against the test authority. A shared fixture creates the authority
 * on a free loopback port, issues three certificates with the A1 policy, revokes one and installs
 * the other two, then removes them all on disposal. Tests that sign through the selector feed its
 * answer through Console.In, which is shared by the whole process, so the collection disables
 * parallel runs. Results are checked with SignedCms: detached and attached output, co-signing,
 * refusal by policy, revocation and expiry, and the mapping from policy OID to certificate type.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Eldanex.Stubs;
using Eldanex.Validadores.Base.Comum;
using Xunit;

namespace Eldanex.BLL.Tests
{
    /// <summary>
    /// A autoridade de teste (stubs/AutoridadeCertificadora) serve a lista de revogados e instala a raiz e um certificado A1;
    /// ao fim remove o que instalou
    /// </summary>
    public sealed class AutoridadeFixture : IDisposable
    {
        public readonly AutoridadeCertificadora Autoridade;
        public readonly X509Certificate2 A1;
        public readonly X509Certificate2 ECpf;
        public readonly X509Certificate2 Revogado;

        public AutoridadeFixture()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so the
            // authority's HTTP server can bind to that number.
            TcpListener porta = new TcpListener(IPAddress.Loopback, 0);
            porta.Start();
            int numero = ((IPEndPoint)porta.LocalEndpoint).Port;
            porta.Stop();

            Autoridade = new AutoridadeCertificadora(numero);
            A1 = Autoridade.Emitir(AutoridadeCertificadora.PoliticaA1);
            ECpf = Autoridade.Emitir(AutoridadeCertificadora.PoliticaA1, AutoridadeCertificadora.OutroNomeCpf);
            // Revogado is revoked but never installed, so it reaches AssinaturaDigital only when a
            // test passes it in directly.
            Revogado = Autoridade.Emitir(AutoridadeCertificadora.PoliticaA1);
            Autoridade.Revogar(Revogado);
            // The first Instalar call also puts the root into the Root store, so the chains of
            // both installed certificates can be built.
            Autoridade.Instalar(A1);
            Autoridade.Instalar(ECpf);
        }

        public void Dispose()
        {
            // Stops the revocation list server and removes the root and both certificates from the
            // user's stores.
            Autoridade.Dispose();
        }
    }

    /// <summary>
    /// Tests in this collection must not run alongside others: they replace Console.In and depend
    /// on the user's certificate stores.
    /// </summary>
    [CollectionDefinition("Assinatura", DisableParallelization = true)]
    public class ColecaoAssinatura : ICollectionFixture<AutoridadeFixture>
    {
    }

    [Collection("Assinatura")]
    public class AssinaturaTests
    {
        private static readonly byte[] Mensagem = Encoding.UTF8.GetBytes("0000|PRODCRED|01|00|012025|conteudo assinado");
        private readonly AutoridadeFixture fixture;

        public AssinaturaTests(AutoridadeFixture fixture)
        {
            this.fixture = fixture;
        }

        private static void Responder(string resposta)
        {
            // The newline ends the ReadLine call that the console selector makes.
            Console.SetIn(new StringReader(resposta + "\n"));
        }

        /// <summary>
        /// Responde ao seletor com o número do certificado na lista que ele mostra
        /// </summary>
        private static void Escolher(X509Certificate2 certificado)
        {
            // The default X509Store is the current user's My store. Time-valid certificates are
            // listed in store order, the same list the selector is assumed to show. A certificate
            // that is not found gives index -1, so the answer is "0", which the selector rejects.
            using (X509Store loja = new X509Store())
            {
                loja.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection lista = loja.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, true);
                Responder((lista.Cast<X509Certificate2>().ToList().FindIndex(c => c.Thumbprint == certificado.Thumbprint) + 1).ToString());
            }
        }

        [Fact]
        public void AssinarPeloSeletorGravaAssinaturaDestacadaEZip()
        {
            AssinaturaDigital assinatura = new AssinaturaDigital();
            Escolher(fixture.A1);

            Assert.Empty(assinatura.Assinar(RegistrosTests.Exemplo));

            string p7s = assinatura.CaminhoDoArquivoAssinado(RegistrosTests.Exemplo);
            string zip = assinatura.CaminhoDoArquivoZipado(RegistrosTests.Exemplo);
            // The signature is detached: the content is supplied here, and CheckSignature(true)
            // verifies only the signature, without building a chain.
            SignedCms cms = new SignedCms(new ContentInfo(File.ReadAllBytes(RegistrosTests.Exemplo)), true);
            cms.Decode(File.ReadAllBytes(p7s));
            cms.CheckSignature(true);
            Assert.Equal(fixture.A1.Thumbprint, cms.SignerInfos[0].Certificate.Thumbprint);
            // The PKCS#9 signing-time attribute must be among the signed attributes.
            Assert.Contains(cms.SignerInfos[0].SignedAttributes.Cast<CryptographicAttributeObject>(), a => a.Oid.Value == "1.2.840.113549.1.9.5");
            // The zip holds the example file and its .p7s, under those names and in that order.
            using (ZipArchive arquivo = ZipFile.OpenRead(zip))
                Assert.Equal(new[] { "ecredrural-exemplo.txt", "ecredrural-exemplo.p7s" }, arquivo.Entries.Select(e => e.FullName));

            // An e-CPF certificate must sign too; the output files are then removed.
            Escolher(fixture.ECpf);
            Assert.Empty(new AssinaturaDigital().Assinar(RegistrosTests.Exemplo));
            File.Delete(p7s);
            File.Delete(zip);
        }

        [Fact]
        public void SeletorSemRespostaPedeUmCertificado()
        {
            // An empty answer makes the selector return no certificate, and Assinar reports that
            // as its only error.
            Responder("");

            Assert.Equal(new[] { "Selecione um certificado!" }, new AssinaturaDigital().Assinar(RegistrosTests.Exemplo));
        }

        [Fact]
        public void SomenteCertificadosDoTipoAAssinam()
        {
            // These policies map to S1 and T3 in the theory below, and both are refused.
            foreach (string politica in new[] { "2.16.76.1.2.101.1", "2.16.76.1.2.303.1" })
            {
                X509Certificate2Collection certificados = new X509Certificate2Collection(fixture.Autoridade.Emitir(politica));
                ApplicationException erro = Assert.Throws<ApplicationException>(() => new AssinaturaDigital().AssinarComValorAssinatura(Mensagem, true, certificados));
                Assert.Equal("Somente é permitido assinar documentos com certificados do tipo: A1, A2, A3, A4.", erro.Message);
            }
        }

        [Fact]
        public void CertificadoRevogadoEhRecusado()
        {
            // The stub's revocation list names this certificate, and the exception text must
            // contain "revoked".
            ApplicationException erro = Assert.Throws<ApplicationException>(() =>
                new AssinaturaDigital().AssinarComValorAssinatura(Mensagem, true, new X509Certificate2Collection(fixture.Revogado)));
            Assert.Contains("revoked", erro.Message);
        }

        [Fact]
        public void AssinarMensagemJaAssinadaAcrescentaSignatario()
        {
            AssinaturaDigital assinatura = new AssinaturaDigital();
            X509Certificate2Collection certificados = new X509Certificate2Collection(fixture.A1);

            // Signing attached output again must add a second signer while keeping the original
            // content, rather than wrapping the first signature.
            byte[] duasVezes = assinatura.AssinarComValorAssinatura(assinatura.AssinarComValorAssinatura(Mensagem, false, certificados), false, certificados);

            SignedCms cms = new SignedCms();
            cms.Decode(duasVezes);
            cms.CheckSignature(true);
            Assert.Equal(2, cms.SignerInfos.Count);
            Assert.Equal(Mensagem, cms.ContentInfo.Content);
        }

        [Fact]
        public void SignMsgEVerifyMsg()
        {
            SignedCms destacada = new SignedCms(new ContentInfo(Mensagem), true);
            // SignMsg yields a detached signature, so the content is supplied for verification.
            destacada.Decode(AssinaturaDigital.SignMsg(Mensagem, fixture.A1));
            destacada.CheckSignature(true);

            byte[] anexada = new AssinaturaDigital().AssinarComValorAssinatura(Mensagem, false, new X509Certificate2Collection(fixture.A1));
            byte[] conteudo;
            Assert.True(AssinaturaDigital.VerifyMsg(anexada, out conteudo));
            Assert.Equal(Mensagem, conteudo);

            // Finds where the message bytes sit inside the attached CMS and flips one bit.
            // VerifyMsg must then fail and return null content.
            int inicio = Enumerable.Range(0, anexada.Length - Mensagem.Length).First(i => anexada.Skip(i).Take(Mensagem.Length).SequenceEqual(Mensagem));
            anexada[inicio] ^= 1;
            Assert.False(AssinaturaDigital.VerifyMsg(anexada, out conteudo));
            Assert.Null(conteudo);
        }

        [Fact]
        public void ValidadeDoCertificado()
        {
            CertificateRequest pedido = new CertificateRequest("CN=VENCIDO", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // A self-signed certificate that expired a year ago. A1 must pass the validity check
            // with no exception, and this one must throw.
            X509Certificate2 vencido = pedido.CreateSelfSigned(DateTimeOffset.Now.AddYears(-2), DateTimeOffset.Now.AddYears(-1));

            new AssinaturaDigital().ValidarValidadeCertificado(fixture.A1);
            Assert.Throws<ApplicationException>(() => new AssinaturaDigital().ValidarValidadeCertificado(vencido));
        }

        [Fact]
        public void SelecionarX509GuardaOCertificadoEscolhido()
        {
            AssinaturaDigital assinatura = new AssinaturaDigital();
            Escolher(fixture.A1);

            // The chosen certificate is kept in X509.
            assinatura.SelecionarX509();

            Assert.Equal(fixture.A1.Thumbprint, assinatura.X509.Thumbprint);
        }

        [Theory]
        [InlineData("2.16.76.1.2.1.1", ETipoCertificado.A1)]
        [InlineData("2.16.76.1.2.2.1", ETipoCertificado.A2)]
        [InlineData("2.16.76.1.2.3.1", ETipoCertificado.A3)]
        [InlineData("2.16.76.1.2.4.1", ETipoCertificado.A4)]
        [InlineData("2.16.76.1.2.101.1", ETipoCertificado.S1)]
        [InlineData("2.16.76.1.2.102.1", ETipoCertificado.S2)]
        [InlineData("2.16.76.1.2.103.1", ETipoCertificado.S3)]
        [InlineData("2.16.76.1.2.104.1", ETipoCertificado.S4)]
        [InlineData("2.16.76.1.2.303.1", ETipoCertificado.T3)]
        [InlineData("2.16.76.1.2.304.1", ETipoCertificado.T4)]
        [InlineData("2.16.76.1.2.5.1", ETipoCertificado.Indefinido)]
        public void TipoDoCertificadoPelaPolitica(string politica, ETipoCertificado tipo)
        {
            // Each row issues a new certificate with the given policy, which is not installed; an
            // unrecognized policy yields Indefinido.
            Assert.Equal(tipo, new TipoCertificado().RetornaTipoCertificado(fixture.Autoridade.Emitir(politica)));
        }
    }
}
