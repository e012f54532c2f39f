// Stand-in for System.Net.Http.WinHttpHandler, which needs Windows' WinHTTP. Compiled into the
// adapter where the OS is not Windows. It is a plain HttpClientHandler with the three timeouts
// that Client.MakeHttpClient sets; they are kept but not applied.
using System;

namespace System.Net.Http
{
  public class WinHttpHandler : HttpClientHandler
  {
    public TimeSpan ReceiveHeadersTimeout { get; set; }

    public TimeSpan ReceiveDataTimeout { get; set; }

    public TimeSpan SendTimeout { get; set; }
  }
}
