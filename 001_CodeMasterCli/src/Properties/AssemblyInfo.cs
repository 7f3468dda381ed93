// log4net reads log4net.config beside the executable on the first logger request, and again when the file changes.
[assembly: log4net.Config.XmlConfigurator(ConfigFile = "log4net.config", Watch = true)]
