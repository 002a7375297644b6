// Stand-in for the ICertificateVerifyer of BestHTTP's bundled BouncyCastle TLS (BestHTTP plugin): the hook that judges a server's certificate chain; the certificates are BouncyCastle's own X509CertificateStructure.
using System;
using Org.BouncyCastle.Asn1.X509;

namespace Org.BouncyCastle.Crypto.Tls
{
    public interface ICertificateVerifyer
    {
        bool IsValid(Uri serverUri, X509CertificateStructure[] certs);
    }
}
