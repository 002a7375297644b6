/*
 * On Awake, sets global BestHTTP options and installs the pinning certificate checker as the
 * default before calling Setup.
 */
using UnityEngine;

public class WSAssistant : MonoBehaviour 
{
    void Awake()
    {
        BestHTTP.HTTPManager.EnablePrivateBrowsing = true;
        BestHTTP.HTTPManager.UseAlternateSSLDefaultValue = true;
        BestHTTP.HTTPManager.DefaultCertificateVerifyer = new AldanoDotCoVerifier();
        BestHTTP.HTTPManager.Setup();
    }
}
