// Stands in for the Pellenix Publisher host: offers the action for setup, or runs a job through it.
using System;
using System.Xml.Linq;
using pellenix.publisher.plugins;
using pellenix.publisher.system;

namespace pellenix.publisher.example
{
    /// <summary>
    /// Runs the sample action the way a publishing host would: with no arguments it prints the
    /// setup information, and with five arguments it builds a job and runs both publishing phases.
    /// </summary>
    public static class Program
    {
        public static Int32 Main(String[] args)
        {
            PreScriptSampleScript script = new PreScriptSampleScript();
            IPublishingAction action = script;
            // With no arguments, prints the setup information and exits 0 without building or
            // running any job.
            if (args.Length == 0)
            {
                IActionOptions options = script;
                Console.WriteLine("{0} (visible: {1})", action.Description, action.IsVisible);
                Console.WriteLine(options.OptionsHelp);
                Console.WriteLine(options.OptionsXML);
                return 0;
            }
            // Any count other than 0 or 5 gives exit code 2.
            if (args.Length != 5)
            {
                Console.Error.WriteLine("Usage: example [<job.xml> <source> <destination> <smtp host> <smtp port>]");
                return 2;
            }

            PublishingJob job = new PublishingJob();
            job.XML = XDocument.Load(args[0]);
            job.Source = args[1];
            job.Destination = args[2];
            job.SMTPServerName = args[3];
            // Only the argument count is checked: a non-numeric port makes Int32.Parse throw
            // instead of returning 2.
            job.SMTPServerPort = Int32.Parse(args[4]);

            // Post-publishing runs even if pre-publishing returned false, and both results are
            // printed.
            Boolean pre = action.ExecutePrePublishing(job);
            PublishingResult result = new PublishingResult();
            Boolean post = action.ExecutePostPublishing(job, ref result);
            Console.WriteLine("ExecutePrePublishing: {0}", pre);
            Console.WriteLine("ExecutePostPublishing: {0}", post);
            // Exit code 1 if either phase failed, e.g. pre true and post false gives 1.
            return pre && post ? 0 : 1;
        }
    }//class

}//ns
