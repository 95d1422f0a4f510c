// Stand-in for OWIN self-hosting of ASP.NET Web API: the packages Owin (IAppBuilder),
// Microsoft.AspNet.WebApi.Owin (UseWebApi), Microsoft.Owin.Hosting (WebApp.Start<T>) and
// Microsoft.Owin.Host.HttpListener, which are not served here. Only the members that ServerHost
// and WebApiStartup call are held. WebApp.Start<T>(url) creates T, calls its
// Configuration(IAppBuilder) and serves the url with System.Net.HttpListener, handing each request
// to the Web API HttpServer that UseWebApi registered and writing its answer back. Disposing the
// returned object stops serving. As in Katana, a failure to open the listener reaches the caller
// as a TargetInvocationException around the HttpListenerException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Owin
{
    /// <summary>
    /// Serves the handler that the startup class registers, using an HttpListener on a background
    /// loop until the host is disposed.
    /// </summary>
    public interface IAppBuilder
    {
        IAppBuilder Use(object middleware, params object[] args);
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            return builder.Use(new HttpServer(configuration));
        }
    }
}

namespace Microsoft.Owin.Hosting
{
    using global::Owin;

    public static class WebApp
    {
        public static IDisposable Start<TStartup>(string url)
        {
            var builder = new ListenerAppBuilder();
            object startup = Activator.CreateInstance(typeof(TStartup), true);
            typeof(TStartup).GetMethod("Configuration", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IAppBuilder) }, null)
                .Invoke(startup, new object[] { builder });
            return new ListenerHost(url, builder.Handler);
        }

        private class ListenerAppBuilder : IAppBuilder
        {
            public HttpMessageHandler Handler { get; private set; }

            public IAppBuilder Use(object middleware, params object[] args)
            {
                // Each Use call replaces the handler, so only the last middleware serves requests,
                // unlike Katana, where each Use adds one more stage to the pipeline.
                Handler = (HttpMessageHandler)middleware;
                return this;
            }
        }

        private class ListenerHost : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly HttpMessageInvoker invoker;
            private readonly Task loop;

            public ListenerHost(string url, HttpMessageHandler handler)
            {
                invoker = new HttpMessageInvoker(handler, true);
                listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException e)
                {
                    listener.Close();
                    throw new TargetInvocationException(e);
                }
                loop = Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Answer(context));
                }
            }

            private async Task Answer(HttpListenerContext context)
            {
                try
                {
                    var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
                    request.Content = new StreamContent(context.Request.InputStream);
                    foreach (string name in context.Request.Headers.AllKeys)
                    {
                        string[] values = context.Request.Headers.GetValues(name);
                        if (!request.Headers.TryAddWithoutValidation(name, values))
                        {
                            request.Content.Headers.TryAddWithoutValidation(name, values);
                        }
                    }

                    using (HttpResponseMessage response = await invoker.SendAsync(request, CancellationToken.None))
                    {
                        context.Response.StatusCode = (int)response.StatusCode;
                        IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers = response.Headers;
                        if (response.Content != null)
                        {
                            headers = headers.Concat(response.Content.Headers);
                        }
                        foreach (var header in headers)
                        {
                            if (header.Key != "Content-Length" && header.Key != "Transfer-Encoding")
                            {
                                context.Response.Headers[header.Key] = string.Join(",", header.Value);
                            }
                        }
                        if (response.Content != null)
                        {
                            byte[] body = await response.Content.ReadAsByteArrayAsync();
                            context.Response.ContentLength64 = body.Length;
                            await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                        }
                    }
                }
                catch (Exception)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
                finally
                {
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Stop();
                listener.Close();
                loop.Wait();
                invoker.Dispose();
            }
        }
    }
}
