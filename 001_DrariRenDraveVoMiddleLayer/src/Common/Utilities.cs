/*
 * Lazily loads a device-specific IUtilities implementation by reflection. On first use it looks
 * for the assembly named in settings next to the executing assembly. It loads that assembly and
 * creates the configured class from it, keeping the instance for later calls. Each failure is
 * logged and leaves the instance null.
 */
using System;
using System.Reflection;
using System.IO;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class Utilities
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Utilities));

        /// <summary>
        /// Stays null after any failed load, so every later read of Instance tries the whole load
        /// again and logs again.
        /// </summary>
        static IUtilities m_Utilities = null;

        public static IUtilities Instance
        {
            get 
            {
                if (m_Utilities == null)
                {
                    log.Info("Attempting to initalise the custom Utility assembly.");

                    // An empty name in settings skips loading; Instance then returns null.
                    if (Settings.Utilities.DeviceUtilityAssemblyName != string.Empty)
                    {
                        // The assembly is looked for in the directory of this assembly's first
                        // module, not in the current working directory.
                        string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                        if (File.Exists(Path.Combine(assemblyDirectory, Settings.Utilities.DeviceUtilityAssemblyName))) 
                        {
                            Assembly UtilityAssembly = null;

                            try
                            {
                                log.InfoFormat("Loading Utility assembly - {0}.", System.IO.Path.Combine(assemblyDirectory, Settings.Utilities.DeviceUtilityAssemblyName));
                                // A load failure is logged and leaves UtilityAssembly null, so the
                                // instance step is skipped.
                                UtilityAssembly = Assembly.LoadFrom(System.IO.Path.Combine(assemblyDirectory, Settings.Utilities.DeviceUtilityAssemblyName));
                            }
                            catch (System.Exception exception)
                            {
                                log.ErrorFormat("Exception whilst loading Utility assembly - {0}.", exception.Message);
                            }

                            if (UtilityAssembly != null)
                            {
                                try
                                {
                                    log.InfoFormat("Initalising Utility class {0}.", Settings.Utilities.DevideUtilityClassName);
                                    // CreateInstance returns null if the class is not found, which
                                    // leaves the field null. An object that doesn't implement
                                    // IUtilities makes the cast throw, and the catch below handles
                                    // it.
                                    m_Utilities = (IUtilities)UtilityAssembly.CreateInstance(Settings.Utilities.DevideUtilityClassName);
                                }
                                catch (System.Exception exception)
                                {
                                    log.ErrorFormat("Exception whilst initalising Utility class - {0}.", exception.Message);
                                }
                            } 

                        }
                        else
                        {
                            log.InfoFormat("The Utility file {0} is not in the application directory - cannot continue to load the Utility assembly.", Settings.Utilities.DeviceUtilityAssemblyName);
                        }
                    }
                    else
                    {
                        log.Info("There is no Utility assembly specified in settings - cannot continue to load the Utility assembly.");
                    }


                    
                }

                // The result can be null, so callers must check it before use.
                return m_Utilities;
            }
        }

    }
}
