/*
 * Before publishing, writes a block to a log file in the temp directory listing this action's
 * parameters and the job's SMTP host, port and source and destination paths. ExecutePrePublishing
 * first calls ParseOptions with the job XML's actions element. ParseOptions finds the extern entry
 * whose assembly class names this type and loads its options into m_options, m_parameters and
 * m_commandline. When OptionsXML is read while m_options is null, AddParameter builds default
 * options into the same three fields. Post-publishing does nothing and reports success.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using pellenix.publisher.system;

namespace pellenix.publisher.plugins
{
	public static class TypeExtensions
	{
		/// <summary>
		/// Returns null when el is null and otherwise getf(el), so lookups through XML nodes that
		/// may be missing can be chained without null checks.
		/// </summary>
		public static Y Safe<T, Y>(this T el, Func<T, Y> getf) where Y : class
		{
			return el == null ? null : getf(el);
		}
	}
    public class PreScriptSampleScript : IPublishingAction, IActionOptions
    {
        /// <summary>
        /// Stays null until OptionsXML or ParseOptions fills it. AddParameter treats null as the
        /// cue to start a new options element and clear the other two fields.
        /// </summary>
        protected XElement m_options = null;
        protected XNamespace m_pc = XNamespace.Get("http://www.pellenix.com/namespaces/pubcore");
        /// <summary>
        /// A flat list of keys and values in option order, skipping blank ones.
        /// </summary>
        protected List<string> m_parameters = new List<string>();
        /// <summary>
        /// The non-blank "key value" pairs joined by single spaces.
        /// </summary>
        protected String m_commandline = string.Empty;

        #region IActionOptions Members
        String IActionOptions.OptionsHelp 
        {
            get
            {
                return @"Syntax: [-p1] v1 [-p2] [v2] ... [-pN] [vN]" + Environment.NewLine +
                       "\t-p1 v1 - param key 1 value 1 description;" + Environment.NewLine + 
                       "\tv1 - value 1 description;" + Environment.NewLine +
                       "\t...;" + Environment.NewLine +
                       "\t-pN vN - param key 1 value 1 description;" + Environment.NewLine +
                       "\tvN - value 2 description;";
                       
            }
        }

        XElement IActionOptions.OptionsXML
        {
            get
            {
                // Defaults are built only when nothing is loaded yet. After ParseOptions succeeds,
                // the job's options are returned instead. The four calls give m_parameters -p1,
                // v1, v1, -pN, vN, vN and the command line "-p1 v1 v1 -pN vN vN".
                if (m_options == null)
                {
                    AddParameter("option1", "", false, "", "-p1", "string", "", "v1");
                    AddParameter("option2", "", true, "", "", "string", "", "v1");
                    AddParameter("option3", "", false, "", "-pN", "string", "", "vN");
                    AddParameter("option4", "", false, "", "", "string", "", "vN");
                }
                return m_options;
            }
        }
        #endregion

        #region IPublishingAction Members
        Boolean IPublishingAction.IsVisible
        {
            get { return true; }
        }

        String IPublishingAction.Description
        {
            get { return "Write to log job information"; }
        }

        Boolean IPublishingAction.ExecutePrePublishing(PublishingJob job)
        {
            // This runs outside the try, so exceptions from parsing propagate to the caller. Its
            // result is ignored: when no matching options exist, the log shows whatever
            // m_parameters already hold, either the defaults or nothing.
            ParseOptions(job.XML.Root.Safe((x) => x.Element(m_pc + "actions")));
            Boolean retval = false;
            StreamWriter swLog = null;

            try
            {
                //es steht einem frei wohin man das log schriebt, solange das entwickler oder betriebspersonal weiß wo man nach fehlern suchen soll ;-)
                String logpath = Path.Combine(Path.GetTempPath(), "PreScriptTestvb.log");

                // A missing file is created, creating its directory if needed. Otherwise swLog is
                // still null here and the next step opens the file for appending.
                if (!(File.Exists(logpath)))
                {
                    if (!(Directory.Exists(Path.GetDirectoryName(logpath))))
                        Directory.CreateDirectory(Path.GetDirectoryName(logpath));

                    swLog = File.CreateText(logpath);
                }

                if (swLog == null)
                    swLog = File.AppendText(logpath);


                if (swLog != null)
                {
                    swLog.WriteLine("************************************************************************");
                    // The first entry is logged on its own line before the full list.
                    if (m_parameters != null && m_parameters.Count > 0)
                    {
                        swLog.WriteLine(string.Format("Parameter1 = {0}", m_parameters[0]));
                    }
                    if (m_parameters != null && m_parameters.Count > 0)
                    {
                        swLog.WriteLine("Parameters:");
                        swLog.WriteLine(string.Join(Environment.NewLine, m_parameters));
                    }
                    // Every run appends another block, so the file grows across jobs.
                    swLog.WriteLine(string.Format("Total number of parameters= {0}", m_parameters.Count));
                    swLog.WriteLine("*************************************************************************");

                    
                    swLog.WriteLine(string.Format("SMTP Host : {0}", job.SMTPServerName));
                    swLog.WriteLine(string.Format("SMTP Port : {0}", job.SMTPServerPort));
                    swLog.WriteLine(string.Format("Native File : {0}", job.Source));
                    swLog.WriteLine(string.Format("Source Folder : {0}", Path.GetDirectoryName(job.Source)));
                    swLog.WriteLine(string.Format("Destination Folder : {0}", Path.GetDirectoryName(job.Destination)));
                    swLog.WriteLine("*************************************************************************");
                }

                retval = true;

            }
            catch
            {
                retval = false;
            }
            finally
            {
                // Closing flushes the buffered lines and releases the file for the next run.
                if (swLog != null)
                    swLog.Close();
            }
            return retval;
        }

        Boolean IPublishingAction.ExecutePostPublishing(PublishingJob job, ref PublishingResult result)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Appends one option element with all attributes as strings and mirrors its key and
        /// default value into m_parameters and m_commandline.
        /// </summary>
        private Boolean AddParameter(String uniqName, String displayName, Boolean required, String description, String key, String type, String options, String defaultValue)
        {
            if (m_options == null)
            {
                m_options = new XElement(m_pc + "options");
                m_parameters.Clear();
                m_commandline = string.Empty;
            }

            m_options.Add(new XElement(m_pc + "option",
                                        new XAttribute("name", uniqName),
                                        new XAttribute("displayName", displayName),
                                        new XAttribute("required", required.ToString()),
                                        new XAttribute("description", description),
                                        new XAttribute("key", key),
                                        new XAttribute("type", type),
                                        new XAttribute("options", options),
                                        new XAttribute("defaultValue", defaultValue)));


            // Blank keys and values are left out of the list.
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrWhiteSpace(key))
            {
                m_parameters.Add(key);
            }
            if (!string.IsNullOrEmpty(defaultValue) && !string.IsNullOrWhiteSpace(defaultValue))
            {
                m_parameters.Add(defaultValue);
            }

            String par = string.Format("{0} {1}", key, defaultValue).Trim();
            // A separating space is added only when both sides are non-empty. For key "" and
            // default "v1", par is "v1" after trimming, with no stray leading space.
            if (!string.IsNullOrEmpty(m_commandline) && !string.IsNullOrEmpty(par))
            {
                m_commandline += " ";
            }
            m_commandline += par;
            return true;
        }



        /// <summary>
        /// Returns false and leaves all state unchanged when there is no actions element or no
        /// matching extern entry.
        /// </summary>
        private Boolean ParseOptions(XElement xelActions)
        {
            if (xelActions == null)
            {
                return false;
            }

            XElement xelActionOptions = null;
            // The first extern whose assembly class equals this type's full name wins; later
            // matches are ignored.
            foreach (XElement xelExtern in xelActions.Safe((x) => x.Elements(m_pc + "extern")))
            {
                XAttribute xatClass = xelExtern.Safe((x) => x.Element(m_pc + "assembly")).Safe((x) => x.Attribute("class"));
                if (xatClass != null && xatClass.Value.Equals(@"pellenix.publisher.plugins.PreScriptSampleScript"))
                {
                    xelActionOptions = xelExtern.Safe((x) => x.Element(m_pc + "options"));
                    break;
                }
            }
            if (xelActionOptions == null)
            {
                return false;
            }

            // m_options now refers to the job's own element, so OptionsXML returns it from then
            // on.
            m_options = xelActionOptions;
            m_parameters.Clear();
            m_commandline = string.Empty;

            foreach (XElement option in m_options.Elements(m_pc + "option"))
            {
                // Each option element must carry a key attribute; the element's text content
                // serves as its value.
                if (!string.IsNullOrWhiteSpace(option.Attribute("key").Value))
                {
                    m_parameters.Add(option.Attribute("key").Value);
                }
                if (!string.IsNullOrWhiteSpace(option.Value))
                {
                    m_parameters.Add(option.Value);
                }

                // For key "-p1" and text "abc" this gives "-p1 abc"; for an empty key and text "x"
                // it gives "x". Pairs that are blank after trimming are skipped.
                String par = string.Format("{0} {1}", option.Attribute("key").Value, option.Value).Trim();
                if (!string.IsNullOrWhiteSpace(par))
                {
                    if (!string.IsNullOrEmpty(m_commandline))
                    {
                        m_commandline += " ";
                    }
                    m_commandline += par;
                }
            }
            return true;
        }

    }//class

}//ns
