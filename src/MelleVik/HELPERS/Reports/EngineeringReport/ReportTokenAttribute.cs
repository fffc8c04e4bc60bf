/*
 * Attaches placeholder text such as "[member.length]" to a member, so report sections can tie each
 * property to the token it fills. The text is kept exactly as given and read back through Token.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Linq;


namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class ReportTokenAttribute : Attribute
    {
        private readonly string token;

        public ReportTokenAttribute(string token)
        {
            this.token = token;
        }

        public string Token
        {
            get
            {
                return this.token;
            }
        }
    }
}
