/*
 * Lazily creates one shared IModem. It loads a modem assembly named in settings from the
 * executable's directory, creates the configured class by name, and configures it with the dial-up
 * phonebook entry, user name, password and number. Each step that fails is logged and leaves the
 * instance null. Because the null check runs on every read of Instance, the next read tries the
 * whole load again and logs again.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
  public class Modem
  {
    /// <summary>
    /// Shared by all callers. It stays non-null only once loading, creating and configuring have
    /// all succeeded.
    /// </summary>
    private static IModem m_Modem = null;

    public static IModem Instance
    {
      get
      {
        if (m_Modem == null)
        {
          log.Info("Attempting to initalise the custom modem assembly.");

          //Only attempt loading modem if the modem assembly has been specified
          if (Settings.DialUp.Modem.ModemAssemblyName != string.Empty)
          {
            //Get the current executing path
            string executingPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            
            //Check that the modem dll exists
            if (File.Exists(Path.Combine(executingPath, Settings.DialUp.Modem.ModemAssemblyName)))
            {
              Assembly modemAssembly = null;
              try
              {
                //Load the modem assembly
                log.InfoFormat("Loading modem assembly - {0}.", Path.Combine(executingPath, Settings.DialUp.Modem.ModemAssemblyName));
                // LoadFrom failing, for example on a file that is not a valid assembly, is logged
                // and leaves modemAssembly null, which skips the steps after it.
                modemAssembly = System.Reflection.Assembly.LoadFrom(Path.Combine(executingPath, Settings.DialUp.Modem.ModemAssemblyName));
              }
              catch(Exception ex)
              {
                log.ErrorFormat("Exception whilst loading Modem assembly - {0}.", ex.Message);
              }            
              
              if (modemAssembly != null)
              {
                try
                {
                  //Create an instance of the modem
                  log.InfoFormat("Initalising modem class {0}.",Settings.DialUp.Modem.ModemAssemblyClassName);
                  // CreateInstance returns null when the assembly has no type with that name. The
                  // cast throws when the type does not implement IModem. Either way m_Modem stays
                  // null.
                  m_Modem = (IModem)modemAssembly.CreateInstance(Settings.DialUp.Modem.ModemAssemblyClassName);
                }
                catch (Exception ex)
                {
                  log.ErrorFormat("Exception whilst initalising modem class - {0}.", ex.Message);
                }

                if (m_Modem != null)
                {
                  try
                  {
                    //Configure the modem
                    log.Info("Configuring the modem");
                    m_Modem.Configure(Settings.DialUp.PhoneBookEntryName, Settings.DialUp.UserName, Settings.DialUp.Password, Settings.DialUp.Number);  
                  }
                  catch (Exception ex)
                  {
                    log.ErrorFormat("Exception whilst configuring the modem - {0}.", ex.Message);
                    // Dropping the instance makes later reads retry from the start rather than
                    // hand out a modem whose configuration failed.
                    m_Modem = null;
                  }
                }
              }
            }
            else
            {
              log.InfoFormat("The modem file {0} is not in the application directory - cannot continue to load the modem assembly.", Settings.DialUp.Modem.ModemAssemblyName);
            }
          }
          else
          {
            log.Info("There is no modem assembly specified in settings - cannot continue to load the modem assembly.");
          }
        }
        return m_Modem;
      }
    }

    static readonly ILog log = LogManager.GetLogger(typeof(IModem));
  }

}
