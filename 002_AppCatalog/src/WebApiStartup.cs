/*
 * Configures the OWIN pipeline used by ServerHost.Start with one convention route where id is
 * optional. For example, api/sync/opensyncsession selects SyncController and the action named
 * opensyncsession.
 */
using System.Web.Http;
using Owin;

namespace App.Catalog
{
    class WebApiStartup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            appBuilder.UseWebApi(config);
        }
    }
}
