using System.Security.Cryptography;


namespace SimpleControls.SimpleCrypto
{
}
