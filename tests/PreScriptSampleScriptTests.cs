/*
 * Tests the sample pre-publishing script in two ways. One test checks its options XML definition.
 * The other tests run pre-publishing on a job built in memory, with TMPDIR pointed at a fresh
 * directory, and read the log file expected there. RunWithTemp sets TMPDIR for a single call and
 * then restores it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using pellenix.publisher.plugins;
using pellenix.publisher.system;
using Xunit;

namespace pellenix.publisher.plugins.tests
{
    // Every test here that runs a job sets TMPDIR, which is process-wide: they stay in this one class.
    public class PreScriptSampleScriptTests
    {
        /// <summary>
        /// Every job and options element is named in this namespace.
        /// </summary>
        private static readonly XNamespace m_pc = "http://www.pellenix.com/namespaces/pubcore";

        private static String NewTempDir()
        {
            // The "N" format gives hyphen-free hex, so each call yields a distinct directory.
            String dir = Path.Combine(Path.GetTempPath(), "pubcore-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static PublishingJob Job(String assemblyClass)
        {
            // Three options: a plain key and value, a whitespace-only key and value, and an empty
            // key with value "beta". The expected log lists -p1, alpha and beta with a count of 3,
            // so the whitespace-only pair adds nothing.
            XDocument xml = new XDocument(new XElement(m_pc + "job",
                new XElement(m_pc + "actions",
                    new XElement(m_pc + "extern",
                        new XElement(m_pc + "assembly", new XAttribute("class", assemblyClass)),
                        new XElement(m_pc + "options",
                            new XElement(m_pc + "option", new XAttribute("key", "-p1"), "alpha"),
                            new XElement(m_pc + "option", new XAttribute("key", " "), " "),
                            new XElement(m_pc + "option", new XAttribute("key", ""), "beta"))))));
            PublishingJob job = new PublishingJob();
            job.XML = xml;
            job.SMTPServerName = "mail.example.test";
            job.SMTPServerPort = 2525;
            // Path.Combine keeps the expected "in" and "out" folder lines valid on any separator.
            job.Source = Path.Combine("in", "book.indd");
            job.Destination = Path.Combine("out", "book.pdf");
            return job;
        }

        private static Boolean RunWithTemp(String tempDir, PublishingJob job)
        {
            // saved may be null, and setting null deletes the variable, so an unset TMPDIR stays
            // unset.
            String saved = Environment.GetEnvironmentVariable("TMPDIR");
            Environment.SetEnvironmentVariable("TMPDIR", tempDir);
            try
            {
                return ((IPublishingAction)new PreScriptSampleScript()).ExecutePrePublishing(job);
            }
            finally
            {
                // Restores TMPDIR even when the action throws.
                Environment.SetEnvironmentVariable("TMPDIR", saved);
            }
        }

        [Fact]
        public void OptionsXmlDefinesTheDefaultOptionsOnce()
        {
            IActionOptions options = new PreScriptSampleScript();
            XElement xml = options.OptionsXML;

            Assert.Equal(m_pc + "options", xml.Name);
            // Sequence equality is ordered, so the option order is part of what is checked.
            Assert.Equal(new[] { "option1", "option2", "option3", "option4" }, xml.Elements(m_pc + "option").Select((x) => x.Attribute("name").Value));
            Assert.Equal(new[] { "-p1", "", "-pN", "" }, xml.Elements(m_pc + "option").Select((x) => x.Attribute("key").Value));
            // Reads "required" on every child, so each child must carry that attribute or Value
            // throws.
            Assert.Equal(new[] { "option2" }, xml.Elements().Where((x) => x.Attribute("required").Value == "True").Select((x) => x.Attribute("name").Value));
            // Reference identity shows the element is built once and then reused.
            Assert.Same(xml, options.OptionsXML);
        }

        [Fact]
        public void PrePublishingLogsOptionsAndJobAndAppends()
        {
            String dir = NewTempDir();
            PublishingJob job = Job("pellenix.publisher.plugins.PreScriptSampleScript");

            Assert.True(RunWithTemp(dir, job));
            String log = File.ReadAllText(Path.Combine(dir, "PreScriptTestvb.log"));
            Assert.Contains("Parameter1 = -p1", log);
            Assert.Contains("Parameters:" + Environment.NewLine + "-p1" + Environment.NewLine + "alpha" + Environment.NewLine + "beta" + Environment.NewLine, log);
            Assert.Contains("Total number of parameters= 3", log);
            Assert.Contains("SMTP Host : mail.example.test" + Environment.NewLine + "SMTP Port : 2525" + Environment.NewLine + "Native File : " + job.Source + Environment.NewLine
                + "Source Folder : in" + Environment.NewLine + "Destination Folder : out", log);

            // A second run must leave exactly two copies of the first log, so the file is appended
            // to and each run writes the same text.
            Assert.True(RunWithTemp(dir, job));
            Assert.Equal(log + log, File.ReadAllText(Path.Combine(dir, "PreScriptTestvb.log")));

            PublishingResult result = new PublishingResult();
            Assert.True(((IPublishingAction)new PreScriptSampleScript()).ExecutePostPublishing(job, ref result));
        }

        [Fact]
        public void PrePublishingWithAnotherClassLogsNoParameters()
        {
            String dir = NewTempDir();

            // The extern names a different class, so its options are not counted.
            Assert.True(RunWithTemp(dir, Job("pellenix.publisher.plugins.Other")));
            Assert.Contains("Total number of parameters= 0", File.ReadAllText(Path.Combine(dir, "PreScriptTestvb.log")));
        }

        [Fact]
        public void PrePublishingFailsWhenTheLogCannotBeWritten()
        {
            // A path under a regular file cannot be a directory, so the log cannot be created; the
            // action is expected to return false rather than throw.
            String file = Path.Combine(NewTempDir(), "plain-file");
            File.WriteAllText(file, "");

            Assert.False(RunWithTemp(Path.Combine(file, "sub"), Job("pellenix.publisher.plugins.PreScriptSampleScript")));
        }
    }//class

}//ns
