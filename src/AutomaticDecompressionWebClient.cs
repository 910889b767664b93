/*
 * A WebClient that asks for gzip or deflate responses and unpacks them on its own, and throws for
 * any address whose request is not an HttpWebRequest.
 */
using System;
using System.Net;

namespace FlashPlayerUpdater {
  public class AutomaticDecompressionWebClient : WebClient {
    protected override WebRequest GetWebRequest(Uri address) {
      var webRequest = base.GetWebRequest(address) as HttpWebRequest;
      if (webRequest == null)
        throw new InvalidOperationException(
          "You cannot use this WebClient implementation with an address that is not an http uri.");
      webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
      return webRequest;
    }
  }
}
