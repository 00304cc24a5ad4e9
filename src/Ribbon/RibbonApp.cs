/*
 * Registers the add-in with Revit at startup. It hooks an assembly resolver for the whole session
 * and then has RibbonHelpers build the tab, panels and buttons. The resolver is unhooked at
 * shutdown.
 */
using Autodesk.Revit.UI;
using System;
using System.Reflection;

namespace LanvoRo.Ribbon
{
    /// <summary>
    /// External application entry point for initializing the Revit ribbon with plugin commands.
    /// </summary>
    public class RibbonApp : IExternalApplication
    {
        private Autodesk.Revit.ApplicationServices.Application _app;
        private UIApplication _uiapp;

        /// <summary>
        /// Handles the startup of the Revit plugin, setting up ribbon panels and assembly resolution.
        /// </summary>
        /// <param name="app">The Revit UI controlled application to configure.</param>
        /// <returns>Result indicating success or failure of the startup.</returns>
        public Result OnStartup(UIControlledApplication app)
        {
            // The resolver is hooked before the ribbon is built, so dependent assemblies needed
            // during startup can already be found.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            RibbonHelpers.OnStartupHelper(app);
            RibbonHelpers.CreateRibbonPanel(app);
            return Result.Succeeded;
        }

        /// <summary>
        /// Resolves assembly dependencies for the plugin, loading required DLLs from the plugin folder.
        /// </summary>
        /// <param name="sender">The source of the assembly resolve event.</param>
        /// <param name="args">Event arguments containing assembly name.</param>
        /// <returns>The resolved assembly, or null if not found.</returns>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // Only the simple name is used, so a request for "Foo, Version=..., Culture=..."
                // looks for Foo.dll beside the executing assembly, whatever version was asked for.
                string dllName = new AssemblyName(args.Name).Name + ".dll";
                string assemblyPath = Assembly.GetExecutingAssembly().Location;
                string dllFolder = System.IO.Path.GetDirectoryName(assemblyPath);
                string dllPath = System.IO.Path.Combine(dllFolder, dllName);

                if (System.IO.File.Exists(dllPath))
                    return Assembly.LoadFrom(dllPath);
            }
            catch (Exception) { }
            // Returning null, including after any exception, leaves resolution to other handlers
            // or lets it fail as usual.
            return null;
        }

        /// <summary>
        /// Handles the shutdown of the Revit plugin, cleaning up resources.
        /// </summary>
        /// <param name="app">The Revit UI controlled application.</param>
        /// <returns>Result indicating success or failure of the shutdown.</returns>
        public Result OnShutdown(UIControlledApplication app)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            return Result.Succeeded;
        }
    }
}
