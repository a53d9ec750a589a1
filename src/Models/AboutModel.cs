namespace PAS_901.Models
{
    using System.Reflection;

    public class AboutModel
    {
        private readonly Assembly _assembly;
        public string Title { get; }
        public string Description { get; }
        public string Version { get; }
        public string Company { get; }
        public string Copyright { get; }

        public AboutModel()
        {
            _assembly = Assembly.GetExecutingAssembly();
            // GetCustomAttribute returns null when the attribute is absent, and the property
            // access then throws. Each of these four attributes must therefore be present for
            // construction to succeed.
            Title = ((AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(_assembly, typeof(AssemblyTitleAttribute), false)).Title;
            Description = ((AssemblyDescriptionAttribute)System.Attribute.GetCustomAttribute(_assembly, typeof(AssemblyDescriptionAttribute), false)).Description;
            // Version comes from the assembly name rather than an attribute and prints four parts,
            // for example 1.2.0.0.
            Version = _assembly.GetName().Version.ToString();
            Company = ((AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(_assembly, typeof(AssemblyCompanyAttribute), false)).Company;
            Copyright = ((AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(_assembly, typeof(AssemblyCopyrightAttribute), false)).Copyright;
        }
    }
}
