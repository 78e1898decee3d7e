// Stand-in for the ReportViewer WinForms control (Microsoft.Reporting.WinForms), the report
// renderer, which no registry serves. It renders nothing: it keeps the report definition, the data
// sources and the parameters it is given, and on RefreshReport lists them as plain text.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        private readonly TextBox testo = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            Controls.Add(testo);
        }

        public LocalReport LocalReport { get; private set; }

        public void RefreshReport()
        {
            // Lines are the resource name, then each parameter as "Name: v1, v2", then the data
            // source names; the data itself is never read, whereas the real control binds and
            // renders it.
            testo.Lines = new[] { LocalReport.ReportEmbeddedResource }
                .Concat(LocalReport.Parameters.Select(p => p.Name + ": " + string.Join(", ", p.Values)))
                .Concat(LocalReport.DataSources.Select(d => d.Name))
                .ToArray();
        }
    }

    public class LocalReport
    {
        public LocalReport()
        {
            DataSources = new Collection<ReportDataSource>();
            Parameters = new List<ReportParameter>();
        }

        public string ReportEmbeddedResource { get; set; }

        public Collection<ReportDataSource> DataSources { get; private set; }

        public List<ReportParameter> Parameters { get; private set; }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter parametro in parameters)
            {
                Parameters.RemoveAll(p => p.Name == parametro.Name);
                Parameters.Add(parametro);
            }
        }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; set; }

        public List<string> Values { get; private set; }
    }

    public class RenderingExtension
    {
        public string LocalizedName { get; set; }
    }
}
