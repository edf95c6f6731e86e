/*
 * Runs a device-model lookup from the command line: it sets up logging, builds SupportModels for
 * the name in the first argument and prints the support type, the five workflow limits and the
 * five feature flags it holds.
 */
using System;

namespace FMU.Data.SupportModels.Example
{
    /// <summary>
    /// Looks up the model named by the first argument and prints what SupportModels found.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Logging is configured before SupportModels is built, so whatever the constructor
            // logs while reading appears on the console.
            log4net.Config.BasicConfigurator.Configure();
            // The model name must be passed as the first argument; with no arguments, args[0]
            // throws before anything is printed.
            SupportModels models = new SupportModels(args[0]);

            Console.WriteLine("Support_Type: " + models.Support_Type);
            Console.WriteLine("Workflow_Max: " + models.Workflow_Max);
            Console.WriteLine("Workflow_item_max: " + models.Workflow_item_max);
            Console.WriteLine("Workflow_itemlist_max: " + models.Workflow_itemlist_max);
            Console.WriteLine("Workflow_itemlist_maxString: " + models.Workflow_itemlist_maxString);
            Console.WriteLine("Workflow_pass_string: " + models.Workflow_pass_string);
            Console.WriteLine("HiPDF: " + models.HiPDF);
            Console.WriteLine("AutoColor: " + models.AutoColor);
            Console.WriteLine("Support_DeepSleep: " + models.Support_DeepSleep);
            Console.WriteLine("Password_Policy: " + models.Password_Policy);
            Console.WriteLine("Home_Menu: " + models.Home_Menu);
        }
    }
}
