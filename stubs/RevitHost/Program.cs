/*
 * Stand-in for Revit itself, the host program, as far as starting the add-in goes. It reads the
 * add-in manifest, loads the add-in and calls OnStartup, then lists the ribbon that was built.
 * Given a button's name, it clicks it: it creates the command class that the button names, from
 * the button's assembly, and runs it over a document read from a small JSON model file. While the
 * add-in's windows stay open it runs raised external events, as Revit's idle loop does. Last it
 * calls OnShutdown.
 *
 * Usage: RevitHost.exe MANIFEST.addin MODEL.json [BUTTON]
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;

namespace RevitHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: RevitHost.exe MANIFEST.addin MODEL.json [BUTTON]");
                return 2;
            }
            try
            {
                Run(args[0], args[1], args.Length > 2 ? args[2] : null);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("stopped: " + ex.GetType().Name + ": " + ex.Message);
                return 1;
            }
        }

        private static void Run(string manifestPath, string modelPath, string buttonName)
        {
            var addIn = XDocument.Load(manifestPath).Root.Element("AddIn");
            string assemblyPath = Path.Combine(
                Path.GetDirectoryName(Path.GetFullPath(manifestPath)), addIn.Element("Assembly").Value);
            var application = (IExternalApplication)Assembly.LoadFrom(assemblyPath)
                .CreateInstance(addIn.Element("FullClassName").Value);

            Console.WriteLine("Loaded " + application.GetType().FullName + " from " + assemblyPath);

            var ui = new UIControlledApplication();
            Console.WriteLine("OnStartup: " + application.OnStartup(ui));
            var buttons = new List<PushButton>();
            foreach (string tab in ui.RibbonTabNames)
            {
                Console.WriteLine("Tab " + tab);
                foreach (var panel in ui.GetRibbonPanels(tab))
                {
                    Console.WriteLine("  Panel " + panel.Name);
                    foreach (var button in panel.GetItems().OfType<PushButton>())
                    {
                        Console.WriteLine("    " + button.Name + " (" + button.ItemText + "): " + button.ClassName);
                        buttons.Add(button);
                    }
                }
            }

            if (buttonName != null)
                Click(buttons.Single(b => b.Name == buttonName), new UIApplication(LoadModel(modelPath)));

            Console.WriteLine("OnShutdown: " + application.OnShutdown(ui));
        }

        /// <summary>
        /// Runs a button's command, then serves raised external events until its windows close.
        /// </summary>
        private static void Click(PushButton button, UIApplication uiapp)
        {
            var wpf = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnLastWindowClose };
            var command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
            string message = string.Empty;
            Console.WriteLine(button.Name + ": " + command.Execute(new ExternalCommandData { Application = uiapp }, ref message, new ElementSet()));

            if (wpf.Windows.Count == 0) return;
            var idle = new DispatcherTimer(DispatcherPriority.ApplicationIdle) { Interval = TimeSpan.FromMilliseconds(100) };
            idle.Tick += (s, e) => ExternalEvent.ExecutePending(uiapp);
            idle.Start();
            wpf.Run();
        }

        /// <summary>
        /// Reads a model file: families with their category and types, placed instances, other
        /// elements with a category, and parameters; elements marked "selected" are the selection.
        /// </summary>
        private static UIDocument LoadModel(string modelPath)
        {
            var model = JObject.Parse(File.ReadAllText(modelPath));
            var doc = new Document();
            var categories = new Dictionary<string, Category>();
            Func<JToken, Category> category = json =>
            {
                string name = (string)json["category"];
                if (name == null) return null;
                if (!categories.ContainsKey(name))
                    categories[name] = new Category(name, (CategoryType)Enum.Parse(typeof(CategoryType), (string)json["categoryType"] ?? "Model"));
                return categories[name];
            };

            var symbols = new Dictionary<string, FamilySymbol>();
            foreach (var json in model["families"])
            {
                var family = new Family(doc, (string)json["name"], category(json));
                foreach (string type in json["types"])
                    symbols[family.Name + ":" + type] = new FamilySymbol(family, type);
            }

            var elements = model["instances"].Select(json => (Element: (Element)new FamilyInstance(symbols[json["family"] + ":" + json["type"]]), Json: json))
                .Concat(model["elements"].Select(json => (Element: new Element(doc, category(json)), Json: json)))
                .ToList();
            foreach (var (element, json) in elements)
            {
                foreach (var parameter in ((JObject)json["parameters"]).Properties())
                {
                    var storageType = parameter.Value.Type == JTokenType.String ? StorageType.String : StorageType.Double;
                    element.Parameters.Insert(new Parameter(parameter.Name, storageType, string.Format(CultureInfo.InvariantCulture, "{0}", ((JValue)parameter.Value).Value)));
                }
            }

            var uidoc = new UIDocument(doc);
            uidoc.Selection.SetElementIds(elements.Where(e => (bool?)e.Json["selected"] == true).Select(e => e.Element.Id).ToList());
            return uidoc;
        }
    }
}
