using System;
using System.Net;

public class AutomaticDecompressionWebClient : WebClient
{
    protected override WebRequest GetWebRequest(Uri address)
    {
        HttpWebRequest request = base.GetWebRequest(address) as HttpWebRequest;
        if (request == null)
        {
            throw new InvalidOperationException("You cannot use this WebClient implementation with an address that is not an http uri.");
        }

        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        return request;
    }
}
