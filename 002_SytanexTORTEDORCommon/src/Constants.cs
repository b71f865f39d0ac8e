/*
 * Groups fixed strings by use: an error-message prefix, labels for an environment report written
 * to the log, a comma delimiter, a single space, an "Unavailable" text and a URL slash. It also
 * holds the parts of a console command run through cmd. Being const, each value is copied into the
 * code that uses it, so assemblies that use it must be rebuilt when a value changes.
 */
namespace Sytanex.TORTEDOR.Common
{
    public static class Constants
    {
        public static class Errors
        {
            /// <summary>
            /// This ends in a space so the icon's name can be appended directly.
            /// </summary>
            public const string APP_ICON_NOT_FOUND = "Application icon not found: ";
        }

        public static class Log
        {
            /// <summary>
            /// Labels ending in ": " take their value on the same line; SPACE_SEPARATOR divides
            /// sections of the report.
            /// </summary>
            public const string ENVIRONMENT_DETAILS_OF_RUNNING_APP = "Environment details of the running application:";
            public const string ENVIRONMENT_VAR_COMMAND_LINE = "Command line: ";
            public const string ENVIRONMENT_VAR_ENTIRE_COMMAND_LINE = "Command line arguments: ";
            public const string CURRENT_DIRECTORY = "Current directory: ";
            public const string CURRENT_EXIT_CODE = "Exit code: ";
            public const string CURRENT_APP_SHUTDOWN = "Shutdown started: ";
            public const string RUNNING_ON_MACHINE_NAME = "Machine name: ";
            public const string CURRENT_OS_VERSION = "OS version: ";
            public const string CURRENT_SYSTEM_VER = "System directory: ";
            public const string CURRENT_TICKCOUNT = "Tick count: ";
            public const string CURRENT_USER_DOMAIN = "User domain: ";
            public const string USER_INTERACTIVE = "User interactive: ";
            public const string CURRENT_LOGGED_IN_USER_NAME = "User name: ";
            public const string CURRENT_USER_FRAMEWORK_VER = "Framework version: ";
            public const string CURRENT_WORKING_SET = "Working set: ";
            public const string EXPANDED_ENVIRONMENT_VAR = "Expanded environment variable:";
            public const string CURRENT_ROOT_ENVIRONMENT_VAR = "System root environment variable:";
            public const string LIST_OF_ALL_ENVIRONMENT_VAR = "Environment variables:";
            public const string CURRENT_WINDOWS_FOLDER = "System folder: ";
            public const string CURRENT_WINDOWS_DRIVE = "Logical drives: ";
            public const string SPACE_SEPARATOR = "------------------------------------------------------------";
        }

        public static class Config
        {
            public const string COMMA_DELIMITER = ",";
        }

        public static class Initialization
        {
            public const string BLANK_SPACE = " ";
        }

        public static class Strings
        {
            public const string UNAVAILABLE = "Unavailable";
            public const string URL_SLASH = "/";
        }

        public static class Process
        {
            /// <summary>
            /// "netstat -ano" lists network connections with their owning process IDs; "exit" ends
            /// the cmd session.
            /// </summary>
            public const string PROCESS_CMD = "cmd";
            public const string PROCESS_NET_STAT = "netstat -ano";
            public const string PROCESS_QUIT = "exit";
        }
    }
}
