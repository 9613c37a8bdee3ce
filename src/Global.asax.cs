/*
 * Runs once when the web application starts: it can point the DataDirectory setting at a folder
 * named by P4G_DATA, then registers areas, Web API configuration, global MVC filters and routes.
 */
using System;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace Project4Geeks
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            // The start script may name another folder for the database (the tests' fresh one).
            var dataDirectory = Environment.GetEnvironmentVariable("P4G_DATA");
            // If the variable is unset, DataDirectory is left unchanged.
            if (dataDirectory != null)
                AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);

            AreaRegistration.RegisterAllAreas();
            GlobalConfiguration.Configure(WebApiConfig.Register);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
