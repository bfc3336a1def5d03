// Stand-in for the Pellenix Publisher host's types (pellenix.publisher.system): only the members that the plug-in uses.
using System;
using System.Xml.Linq;

namespace pellenix.publisher.system
{
    public interface IPublishingAction
    {
        Boolean IsVisible { get; }
        String Description { get; }
        Boolean ExecutePrePublishing(PublishingJob job);
        Boolean ExecutePostPublishing(PublishingJob job, ref PublishingResult result);
    }//interface

    public interface IActionOptions
    {
        String OptionsHelp { get; }
        XElement OptionsXML { get; }
    }//interface

    public class PublishingJob
    {
        public XDocument XML { get; set; }
        public String SMTPServerName { get; set; }
        public Int32 SMTPServerPort { get; set; }
        public String Source { get; set; }
        public String Destination { get; set; }
    }//class

    public class PublishingResult
    {
    }//class

}//ns
