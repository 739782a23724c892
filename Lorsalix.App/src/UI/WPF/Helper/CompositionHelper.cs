/*
 * Builds a MEF container from the assemblies that define the given types and registers the
 * container itself as an export. Failures are logged and reported through the false return value
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using Lorsalix.App.Common.Loggers;

namespace Lorsalix.App.UI.WPF.Helper
{
    public class CompositionHelper
    {
        static public bool InitialiseContainer(Type[] typesRequired, out CompositionContainer container)
        {
            container = null;

            try
            {
                AppLoggerService.DefaultService.Info("Initialising MEF container..");

                List<Assembly> assembliesAdded = new List<Assembly>();

                var mefCatalog = new AggregateCatalog();
                foreach (var type in typesRequired)
                {
                    AddAssemblyToCatalog(type.Assembly, assembliesAdded, mefCatalog);
                }

                // If composing below throws, the method returns false, but container still holds
                // this instance rather than null.
                container = new CompositionContainer(mefCatalog);

                // Initialise & inject the container in to the WPF IOC
                CompositionBatch batch = new CompositionBatch();

                // Exports the container, so parts can import CompositionContainer.
                batch.AddExportedValue(container);
                container.Compose(batch);

            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error when initialising MEF container.", ex);
                return false;
            }

            return true;
        }
        static void AddAssemblyToCatalog(Assembly assembly, IList<Assembly> assembliesAdded, AggregateCatalog catalog)
        {
            // Null and already added assemblies are skipped, so two types from one assembly
            // produce a single catalog.
            if(assembly != null && !assembliesAdded.Contains(assembly))
            {
                catalog.Catalogs.Add(new AssemblyCatalog(assembly));
                assembliesAdded.Add(assembly);
                AppLoggerService.DefaultService.Info(string.Format("Assembly '{0}' added.", assembly));
            }    
        }
    }
}
