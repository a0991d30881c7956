/*
 * Abstracts obtaining an HttpMessageHandler, so each implementation chooses which handler to
 * supply.
 */
using System.Net.Http;

namespace NorneLin.Services.Interfaces;

public interface IHttpsClientHandlerService
{
    HttpMessageHandler GetPlatformMessageHandler();
}
