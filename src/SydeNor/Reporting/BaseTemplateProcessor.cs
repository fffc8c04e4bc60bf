/*
 * Defines the report pipeline: subclasses turn template bytes plus named lists of ReportItem into
 * output bytes, and the file variant wraps that with reading the template, creating the output
 * folder and writing the result, gathering failures into one error string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SydeNor.Reporting
{
    public abstract class BaseTemplateProcessor
    {
        public abstract byte[] ProcessReportTemplateBytes(byte[] reportTemplate, Dictionary<string, List<ReportItem>> reportItemSet, out string validationErrors);

        public virtual void ProcessReportTemplateFile(string templateFilePath, string outputFilePath, Dictionary<string, List<ReportItem>> reportItemSet, out string errorMessages)
        {
            string strErrors = string.Empty;
            try {
                var templateBytes = ReadAllBytes(templateFilePath);
                // Validation text from the subclass is kept even if a later step fails, so
                // errorMessages can hold both it and an exception message.
                var resultBytes = ProcessReportTemplateBytes(templateBytes, reportItemSet, out string valErrors);
                strErrors += valErrors;
                var outputFile = new FileInfo(outputFilePath);
                if (!outputFile.Directory.Exists)
                {
                    outputFile.Directory.Create();
                }
                File.WriteAllBytes(outputFilePath, resultBytes);
            } catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; when one happens before WriteAllBytes,
                // no output file is written.
                BradeLia.Logging.Log.Instance.Error(ex);
                strErrors += ex.Message;
            }
            errorMessages = strErrors;
        }
        private byte[] ReadAllBytes(string templateFilePath)
        {
            if (!File.Exists(templateFilePath))
            {
                throw new FileNotFoundException(templateFilePath);
            }
            // FileShare.ReadWrite lets the template be read while another process still has it
            // open for writing.
            using (FileStream fs = new FileStream(templateFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, (int)fs.Length);
                fs.Close();
                return buffer;
            }

        }
    }
}
