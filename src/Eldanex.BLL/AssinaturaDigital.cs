/*
 * Signs files with a certificate picked from the local certificate store and packages the result.
 * Assinar reads the file and lets the user pick a currently valid certificate. It checks the
 * certificate's type and revocation, builds a detached CMS/PKCS#7 signature, writes it as a .p7s
 * file in the temp folder, and zips it there with the original file. Picking certificates through
 * SelecionarCertificado also reads a CPF or CNPJ from the certificate's subject alternative name
 * into Documento and TipoDocumento. Validation and signing failures are raised as exceptions whose
 * messages Assinar returns as a list. The static helpers sign and verify byte arrays without using
 * instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Ionic.Zip;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using Eldanex.BLL;

namespace Eldanex.Validadores.Base.Comum
{
    public class AssinaturaDigital
    {
        /// <summary>
        /// Holds the digits that RecuperarCNPJ or RecuperarCPF read from the last processed
        /// certificate, or null when no usable digits were found.
        /// </summary>
        private string documento;
        /// <summary>
        /// Set together with Documento, even when Documento ends up null.
        /// </summary>
        private ETipoDocumento tipoDocumento;
        /// <summary>
        /// Certificate chosen by SelecionarX509 and checked by Validar; the signing path in Assinar
        /// selects its own certificates and does not read it.
        /// </summary>
        private X509Certificate2 x509;


        public string Documento
        {
            get { return documento; }
            set { documento = value; }
        }

        public ETipoDocumento TipoDocumento
        {
            get { return tipoDocumento; }
            set { tipoDocumento = value; }
        }

        public X509Certificate2 X509
        {
            get { return x509; }
            set { x509 = value; }
        }

        public string CaminhoDoArquivoZipado(string caminhoDoArquivo)
        {
            // Only the file name without its extension is kept and placed in the temp folder. A
            // path ending in lote.txt therefore gives the temp folder followed by lote.zip, and
            // files with the same base name in different folders map to the same path.
            string nomeArquivoSemExtensao = Path.GetFileNameWithoutExtension(caminhoDoArquivo);
            return Path.GetTempPath() + nomeArquivoSemExtensao + ".zip";
        }
        public string CaminhoDoArquivoAssinado(string caminhoDoArquivo)
        {
            // Uses the same naming rule as CaminhoDoArquivoZipado with a .p7s extension;
            // CompactarArquivoAssinado relies on it to find the signature written by Assinar.
            string nomeArquivoSemExtensao = Path.GetFileNameWithoutExtension(caminhoDoArquivo);
            return Path.GetTempPath() + nomeArquivoSemExtensao + ".p7s";
        }
        /// <summary>
        /// An empty returned list means the .p7s and the .zip were both written. Only
        /// CryptographicException and ApplicationException become messages, so file I/O errors
        /// still propagate to the caller.
        /// </summary>
        public List<string> Assinar(string caminhoArquivo)
        {
            List<string> erroList = new List<string>();
            try
            {
                // Signs in detached mode, so the .p7s holds only the signature and the original
                // must travel with it, which is why both go into the zip. The picker is limited to
                // certificates valid at the current time.
                byte[] assinatura = AssinarComValorAssinatura(File.ReadAllBytes(caminhoArquivo), true,
                                                                 SelecionarCertificado("SYMELIX - e-CredRural - Validador/Transmissor",
                                                                                       "Selecione seu certificado digital (A3) para assinar o arquivo",
                                                                                       X509SelectionFlag.SingleSelection,
                                                                                       X509FindType.FindByTimeValid,
                                                                                       DateTime.Now,
                                                                                       true)
                );
                File.WriteAllBytes(CaminhoDoArquivoAssinado(caminhoArquivo), assinatura);
                // Must run after the .p7s is written, because the archive reads that file from
                // disk.
                this.CompactarArquivoAssinado(caminhoArquivo);
            }
            catch (CryptographicException ex)
            {
                erroList.Add(ex.Message);
            }
            catch (ApplicationException aex)
            {
                erroList.Add(aex.Message);
            }
            return erroList;
        }
        public byte[] AssinarComValorAssinatura(Byte[] _arquivo, bool _detached, X509Certificate2Collection _certificados)
        {
            // Delegates to the virtual overload with an empty last argument, so a subclass
            // overriding that overload also changes this path.
            return AssinarComValorAssinatura(_arquivo, _detached, _certificados, "");
        }
        public virtual X509Certificate2Collection SelecionarCertificado(string _titulo, string _mensagem, X509SelectionFlag _selecionFlag,
                                                                X509FindType _findType, object _valueType, bool _validOnly)
        {
            // The parameterless X509Store is the current user's personal store; OpenExistingOnly
            // makes Open fail rather than create it.
            X509Store loja = new X509Store();
            loja.Open(OpenFlags.OpenExistingOnly);

            X509Certificate2Collection colecaoCertificados = loja.Certificates;
            X509Certificate2Collection colecaoCertificadosFiltrados =
                colecaoCertificados.Find(_findType, _valueType, _validOnly);

            // Shows the Windows certificate picker over the filtered set. If the user cancels or
            // nothing matches, the result is empty and ValidarAssinarComValorAssinatura later
            // rejects it.
            X509Certificate2Collection certificados =
                X509Certificate2UI.SelectFromCollection(colecaoCertificadosFiltrados, _titulo, _mensagem, _selecionFlag);

            // Each selected certificate overwrites Documento and TipoDocumento, so with several
            // selections the last one carrying the extension wins.
            foreach (var cert in certificados)
            {
                this.RecuperarDocumento(cert);
            }
            return certificados;
        }
        public virtual byte[] AssinarComValorAssinatura(Byte[] _arquivo, bool _detached, X509Certificate2Collection _certificados, string _oid)
        {
            // The type checks run for every certificate before any signature is computed, so one
            // certificate outside A1 to A4 stops the whole operation.
            ValidarAssinarComValorAssinatura(_arquivo, _detached, _certificados);

            ContentInfo conteudo = new System.Security.Cryptography.Pkcs.ContentInfo(_arquivo);
            SignedCms msgAssinada = new SignedCms(conteudo, _detached);

            // If the input already decodes as a CMS message, decoding it here replaces the new
            // message. The following ComputeSignature calls then add signers to the existing
            // signature instead of signing those encoded bytes as fresh content.
            if (PossuiAssinatura(_arquivo))
                msgAssinada.Decode(_arquivo);

            foreach (var certificado in _certificados)
            {
                // Revocation is checked online per certificate inside the loop. Because nothing is
                // encoded until the loop ends, a failure on a later certificate discards the
                // signatures computed for earlier ones.
                ValidarRevogacao(certificado);

                // The signer is identified by issuer name and serial number, and the signing-time
                // attribute records the current time among the signed attributes.
                CmsSigner assinante = new CmsSigner(
                    SubjectIdentifierType.IssuerAndSerialNumber,
                    certificado
                );
                assinante.SignedAttributes.Add(new Pkcs9SigningTime());

                try
                {
                    // Passing false for silent lets the platform prompt for a PIN when the key
                    // needs one. Failures are re-raised as new exceptions of the same type
                    // carrying only the message, which Assinar collects.
                    msgAssinada.ComputeSignature(assinante, false);
                }
                catch (CryptographicException ex)
                {
                    throw new CryptographicException(ex.Message);
                }
                catch (ApplicationException aex)
                {
                    throw new ApplicationException(aex.Message);
                }
            }
            // Returns the DER encoding of the whole message, including every signer added in the
            // loop.
            return msgAssinada.Encode();
        }
        public virtual bool PossuiAssinatura(byte[] msg)
        {
            // Returns true only when Decode succeeds; any exception yields false, so plain files
            // take the new-content path.
            bool ret = true;
            SignedCms signedCms = new SignedCms();

            try
            {
                signedCms.Decode(msg);
            }
            catch
            {
                ret = false;
            }

            return ret;
        }
        public void ValidarAssinarComValorAssinatura(Byte[] _arquivo, bool _detached, X509Certificate2Collection _certificados)
        {

            // An empty selection becomes an ApplicationException, so Assinar reports it as a
            // message.
            if (_certificados.Count == 0)
            {
                throw new ApplicationException("Selecione um certificado!");
            }

            foreach (var certificado in _certificados)
            {
                // TipoCertificado classifies each certificate, and every certificate in the
                // collection must come out as A1, A2, A3 or A4.
                TipoCertificado tipoCertificado = new TipoCertificado();
                ETipoCertificado eTipoCertificado = tipoCertificado.RetornaTipoCertificado(certificado);
                bool eValido = eTipoCertificado == ETipoCertificado.A1 || eTipoCertificado == ETipoCertificado.A2 || eTipoCertificado == ETipoCertificado.A3 || eTipoCertificado == ETipoCertificado.A4;
                if (!eValido)
                {
                    throw new ApplicationException("Somente é permitido assinar documentos com certificados do tipo: A1, A2, A3, A4.");
                }
            }
        }
        public void ValidarValidadeCertificado(X509Certificate2 certificate)
        {
            // Compares the current local time with NotBefore and NotAfter and throws
            // ApplicationException outside that range.
            if (DateTime.Now < certificate.NotBefore || DateTime.Now > certificate.NotAfter)
            {
                throw new ApplicationException("Certificado válido entre: " + certificate.NotBefore.ToShortDateString() + certificate.NotAfter.ToShortDateString());
            }
        }
        public void ValidarRevogacao(X509Certificate2 certificate)
        {
            // Builds the chain at the current time with online revocation checks for every
            // certificate in the chain. It waits at most one minute for revocation data and
            // relaxes no verification rule.
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
            chain.ChainPolicy.VerificationTime = DateTime.Now;
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;

            // Do the preliminary validation.
            bool ok = chain.Build(certificate);

            if (!ok)
            {
                // The throw sits inside the loop, so only the first chain status entry is
                // reported.
                foreach (var chainStatus in chain.ChainStatus)
                {
                    throw new ApplicationException(chainStatus.StatusInformation);
                }
            }
        }
        public void SelecionarX509()
        {
            // Uses the same store and validity filter as SelecionarCertificado but allows multiple
            // selection and keeps only the first chosen certificate; with nothing chosen, X509
            // keeps its previous value.
            X509Store loja = new X509Store();
            loja.Open(OpenFlags.OpenExistingOnly);
            X509Certificate2Collection colecaoCertificados = loja.Certificates;

            X509Certificate2Collection colecaoCertificadosFiltrados = colecaoCertificados.Find(X509FindType.FindByTimeValid, DateTime.Now, true);
            X509Certificate2Collection certificados = X509Certificate2UI.SelectFromCollection(colecaoCertificadosFiltrados, "SYMELIX - e-CredRural - Validador/Transmissor", "Selecione seu certificado digital (A3) para assinar o arquivo", X509SelectionFlag.MultiSelection);
            if (certificados.Count > 0) X509 = certificados[0];
        }
        private List<string> Validar(byte[] arquivo)
        {
            // Collects messages instead of throwing. A missing X509, an expiration date not after
            // now, and an empty array are each reported, and the expiry check runs only when X509
            // is set.
            List<string> erroList = new List<string>();

            if (X509 == null)
                erroList.Add("Certificado digital não instalado na estação do usuário ou PIN inválido. Instale o certificado ou informe o PIN corretamente.");
            else
                if (!ValidarDataExpiracao(X509))
                    erroList.Add("Certificado digital do usuário expirado. Consulte a autoridade certificadora. Impossível transmitir.");

            if (arquivo.Count() == 0)
                erroList.Add("Arquivo inválido.");

            return erroList;
        }
        private void CompactarArquivoAssinado(string caminhoArquivo)
        {
            // The original and its .p7s are stored side by side at the archive root, because
            // AddFiles gets no directory hierarchy and an empty archive path; Save writes to the
            // temp .zip path.
            var filenames = new List<string>();
            filenames.Add(caminhoArquivo);
            filenames.Add(this.CaminhoDoArquivoAssinado(caminhoArquivo));

            using (ZipFile zip = new ZipFile())
            {
                zip.AddFiles(filenames, false, "");
                zip.Save(this.CaminhoDoArquivoZipado(caminhoArquivo));
            }
        }
        public static byte[] SignMsg(byte[] msg, X509Certificate2 signerCert)
        {
            // Unlike AssinarComValorAssinatura, this makes a detached signature with the default
            // signer identifier, no signing-time attribute, no type or revocation checks and no
            // merging with an existing signature.
            ContentInfo contentInfo = new ContentInfo(msg);
            SignedCms signedCms = new SignedCms(contentInfo, true);
            CmsSigner signerIs = new CmsSigner(signerCert);

            signedCms.ComputeSignature(signerIs, false);
            return signedCms.Encode();
        }

        public static bool VerifyMsg(byte[] encodedSignedCms, out byte[] origMsg)
        {
            SignedCms signedCms = new SignedCms();
            // Decode sits outside the try, so bytes that are not a CMS message throw instead of
            // returning false.
            signedCms.Decode(encodedSignedCms);

            try
            {
                // Passing true verifies only the signatures, not the signer's certificate chain;
                // on failure origMsg is null and the result is false.
                signedCms.CheckSignature(true);
            }
            catch (CryptographicException)
            {
                origMsg = null;
                return false;
            }

            origMsg = signedCms.ContentInfo.Content;
            return true;
        }

        /*Método para converter Byte para Arquivo*/
        public void writeByteArrayToFile(byte[] buff, String _fileName)
        {
            // Writes to the temp .p7s path derived from the given name, replacing any existing
            // file; a null buffer produces an empty file.
            string tmpFile = CaminhoDoArquivoAssinado(_fileName);

            System.IO.File.WriteAllBytes(tmpFile, buff ?? new byte[0]);
        }
        internal void RecuperarDocumento(X509Certificate2 Cert)
        {
            X509Extension ext = Cert.Extensions["2.5.29.17"];
            if (ext != null)
            {
                String texto = ext.Format(false);
                // Any text without the 2.16.76.1.3.3 identifier goes to RecuperarCPF, even when it
                // lacks the CPF identifier too.
                if (!String.IsNullOrEmpty(texto) && texto.Contains("2.16.76.1.3.3"))
                    RecuperarCNPJ(Cert);
                else
                    RecuperarCPF(Cert);
            }
        }
        internal void RecuperarCNPJ(X509Certificate2 Cert)
        {
            String str = null;
            X509Extension ext = Cert.Extensions["2.5.29.17"];
            if (ext != null)
            {
                String texto = ext.Format(false);
                if (!String.IsNullOrEmpty(texto))
                    if (texto.Contains("2.16.76.1.3.3="))
                    {
                        // The start moves past the 14 characters of "2.16.76.1.3.3=", so the value
                        // begins right after the equals sign and runs to the next comma or the end
                        // of the text.
                        int IndiceObjeto = texto.IndexOf("2.16.76.1.3.3=");
                        IndiceObjeto += 14;
                        int FimObjeto = texto.IndexOf(",", IndiceObjeto);
                        if (FimObjeto < 0) FimObjeto = texto.Length;
                        String conteudo = texto.Substring(IndiceObjeto, FimObjeto - IndiceObjeto);
                        List<byte> bytes = new List<byte>();
                        // The value is expected as hex byte values separated by single spaces.
                        // byte.Parse throws FormatException on any token that is not hex, and only
                        // bytes in the ASCII digit range 0x30 to 0x39 are kept.
                        foreach (string item in conteudo.Split(' '))
                        {
                            //SOMENTE NÚMEROS
                            byte value = byte.Parse(item, System.Globalization.NumberStyles.HexNumber);
                            if ((value >= 0x30) && (value <= 0x39))
                            {
                                bytes.Add(value);
                            }
                        }
                        // Documento gets a value only when exactly 14 digits were found; otherwise
                        // it becomes null while TipoDocumento is still set to CNPJ.
                        if (bytes.Count == 14)
                        {
                            str = System.Text.Encoding.ASCII.GetString(bytes.ToArray());
                        }
                    }
            }
            this.Documento = str;
            this.TipoDocumento = ETipoDocumento.CNPJ;
        }
        internal void RecuperarCPF(X509Certificate2 Cert)
        {
            String str = null;
            X509Extension ext = Cert.Extensions["2.5.29.17"];
            if (ext != null)
            {
                String texto = ext.Format(false);
                if (!String.IsNullOrEmpty(texto))
                    if (texto.Contains("2.16.76.1.3.1="))
                    {
                        // Uses the same extraction as RecuperarCNPJ, for the 2.16.76.1.3.1
                        // identifier, which is also 14 characters long.
                        int IndiceObjeto = texto.IndexOf("2.16.76.1.3.1=");
                        IndiceObjeto += 14;
                        int FimObjeto = texto.IndexOf(",", IndiceObjeto);
                        if (FimObjeto < 0) FimObjeto = texto.Length;
                        String conteudo = texto.Substring(IndiceObjeto, FimObjeto - IndiceObjeto);
                        List<byte> bytes = new List<byte>();
                        string[] itens = conteudo.Split(' ');
                        // Reads only tokens 10 through 20, eleven in all, and drops the non-digits
                        // among them. The result therefore has at most eleven characters, and
                        // unlike the CNPJ path no exact count is required.
                        for (int i = 10; i <= 20; i++)
                        {
                            byte value = byte.Parse(itens[i], System.Globalization.NumberStyles.HexNumber);
                            if ((value >= 0x30) && (value <= 0x39))
                            {
                                bytes.Add(value);
                            }
                        }
                        str = System.Text.Encoding.ASCII.GetString(bytes.ToArray());
                    }
            }
            // Documento becomes null when the identifier is absent, and TipoDocumento is set to
            // CPF in every case.
            this.Documento = str;
            this.TipoDocumento = ETipoDocumento.CPF;
        }
        private bool ValidarDataExpiracao(X509Certificate2 x509)
        {
            bool retorno = false;
            // The expiration string is produced in local time and the current culture, then parsed
            // back with Convert.ToDateTime in the same culture; the result is true only when that
            // moment is later than now.
            if (Convert.ToDateTime(x509.GetExpirationDateString()) > System.DateTime.Now)
                retorno = true;
            else
                retorno = false;
            return retorno;
        }
    }
}
