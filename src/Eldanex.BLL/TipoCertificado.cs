/*
 * Classifies an X509 certificate by searching the text of each extension for fixed dotted prefixes
 * followed by a number from 1 to 100. RetornaTipoCertificado walks the extensions in order and
 * calls the private predicates in a fixed order; the predicates differ only in their prefix. For
 * each extension, the first predicate that matches decides the type. The result is Indefinido when
 * no extension matches.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Eldanex.BLL
{
    /// <summary>
    /// Indefinido is returned when no extension text holds any of the tested prefixes, including
    /// when the certificate has no extensions.
    /// </summary>
    public enum ETipoCertificado
    {
        A1,
        A2,
        A3,
        A4,
        S1,
        S2,
        S3,
        S4,
        T3,
        T4,
        Indefinido
    }

    public class TipoCertificado
    {
        /// <summary>
        /// The certificate must not be null, since its Extensions are read immediately.
        /// </summary>
        public ETipoCertificado RetornaTipoCertificado(X509Certificate2 _item)
        {
            ETipoCertificado tipo = ETipoCertificado.Indefinido;

            //Criação do coleção de extensões do certificado
            X509ExtensionCollection col = _item.Extensions;
            
            // Loop no array de extensões
            foreach (X509Extension _extension in col)
            {
                // Format(false) gives the single-line text form of the extension, so the
                // predicates search it as plain text rather than decoding its structure.
                string _strExt = _extension.Format(false);
                // Within one extension the A types are tried first, then S1 through T4, and the
                // first true predicate wins for that extension.
                if (CertificadoTipoA1(_strExt))
                {
                    tipo = ETipoCertificado.A1;
                    break;
                }
                
                if (CertificadoTipoA2(_strExt))
                {
                    tipo = ETipoCertificado.A2;
                    break;
                }

                if (CertificadoTipoA3(_strExt))
                {
                    tipo = ETipoCertificado.A3;
                    break;
                }

                if (CertificadoTipoA4(_strExt))
                {
                    tipo = ETipoCertificado.A4;
                    break;
                }

                // S1 and S2 set the type but don't leave the loop, so a later extension that
                // matches any predicate replaces them. If no later extension matches, S1 or S2 is
                // returned. Every other match breaks out of the loop at once.
                if (CertificadoTipoS1(_strExt))
                    tipo = ETipoCertificado.S1;
                else if (CertificadoTipoS2(_strExt))
                    tipo = ETipoCertificado.S2;
                else if (CertificadoTipoS3(_strExt))
                {
                    tipo = ETipoCertificado.S3;
                    break;
                }
                else if (CertificadoTipoS4(_strExt))
                {
                    tipo = ETipoCertificado.S4;
                    break;
                }
                else if (CertificadoTipoT3(_strExt))
                {
                    tipo = ETipoCertificado.T3;
                    break;
                }
                else if (CertificadoTipoT4(_strExt))
                {
                    tipo = ETipoCertificado.T4;
                    break;
                }
            }

            return tipo;




        }

        /// <summary>
        /// True when the text contains the prefix followed by any number from 1 to 100. Because
        /// Contains matches substrings, suffix 1 also finds .303.1 inside .303.15. So any suffix
        /// text starting with a digit from 1 to 9 matches on an early pass, while one starting with
        /// 0 never matches.
        /// </summary>
        private bool CertificadoTipoT3(String _extension)
        {
            bool retorno = false;

            string tipo = "2.16.76.1.2.303.";

            // The loop stops at the first hit. When nothing matches, it makes 100 Contains calls
            // for each extension and predicate.
            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }

        private bool CertificadoTipoT4(String _extension)
        {
            bool retorno = false;
            string tipo = "2.16.76.1.2.304.";

            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }

        /// <summary>
        /// Same search as the other predicates, with its own prefix. The trailing dot keeps it from
        /// matching inside longer prefixes such as the one ending in .101., because after the
        /// shared digits the next character differs.
        /// </summary>
        private bool CertificadoTipoA1(String _extension)
        {
            bool retorno = false;

            string tipo = "2.16.76.1.2.1.";

            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }

        private bool CertificadoTipoA2(String _extension)
        {
            bool retorno = false;
            string tipo = "2.16.76.1.2.2.";

            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }

        private bool CertificadoTipoA3(String _extension)
        {
            bool retorno = false;
            string tipo = "2.16.76.1.2.3.";

            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }

        private bool CertificadoTipoA4(String _extension)
        {
            bool retorno = false;

            string tipo = "2.16.76.1.2.4.";

            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }

        private bool CertificadoTipoS1(String _extension)
        {
            bool retorno = false;

            string tipo = "2.16.76.1.2.101.";

            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }

        private bool CertificadoTipoS2(String _extension)
        {
            bool retorno = false;

            string tipo = "2.16.76.1.2.102.";

            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }

        private bool CertificadoTipoS3(String _extension)
        {
            bool retorno = false;

            string tipo = "2.16.76.1.2.103.";

            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }

        private bool CertificadoTipoS4(String _extension)
        {
            bool retorno = false;

            string tipo = "2.16.76.1.2.104.";

            for (int i = 1; i <= 100; i++)
            {
                string prefixo = tipo + i.ToString();

                if (_extension.Contains(prefixo))
                {
                    retorno = true;
                    break;
                }
            }

            return retorno;
        }


    }
}
