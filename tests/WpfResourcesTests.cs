using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using System.Xml.Linq;
using Selneto.Framework.Common;
using Xunit;

namespace Selneto.Tests
{
    /// <summary>
    /// The resources the WPF parts load by name (dialog images, icons, splash screen, translations),
    /// checked in the program assembly under the names the code computes. The WPF loaders
    /// themselves cannot run under Mono.
    /// </summary>
    public class WpfResourcesTests
    {
        static readonly Assembly CProgram = typeof(TranslationItem).Assembly;

        // PDefaultNamespace as PrivPItems.RudimentaryInitialization sets it, plus the resource root
        // (JSWPFGItems/PrivPItems.PRootPathForEmbeddedResources).
        const string CRootPath = "Selneto.Applications.A0300." + JSGItems.CResourcesRootDirName + ".";

        static readonly string CSolutionDir = Path.GetFullPath(typeof(WpfResourcesTests).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "SolutionDir").Value);

        static string Source(string sRelativePath)
        {
            return File.ReadAllText(Path.Combine(CSolutionDir, sRelativePath));
        }

        static IEnumerable<string> TranslatedKeysInTheCode()
        {
            return Directory.GetFiles(CSolutionDir, "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.StartsWith(Path.Combine(CSolutionDir, "tests")))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "Translate\\s*\\(\\s*\"([^\"]+)\"").Cast<Match>())
                .Select(m => m.Groups[1].Value).Distinct();
        }

        [Fact]
        public void EnglishDictionaryHasATextForEveryKeyTheCodeTranslates()
        {
            // JSWPFGItems.ReadTranslations: embedded path of PNameOfGeneralTranslationFile
            // (PrivPItems) with ".xaml" -> "_en.xaml", the file every language falls back to.
            string lName = (CRootPath + "GeneralTranslations.xaml").Replace(".xaml", "_en.xaml");
            XDocument lDocument;
            using (Stream lStream = JSGItems.GetStreamOfEmbeddedResource(CProgram, lName))
            {
                Assert.NotNull(lStream);
                lDocument = XDocument.Load(lStream);
            }
            XNamespace lXaml = "http://schemas.microsoft.com/winfx/2006/xaml";
            // The XAML loader maps an xmlns to a namespace through the program's XmlnsDefinition
            // (the assembly name differs between the programs, so "assembly=" cannot be used).
            ILookup<string, string> lXmlns = CProgram.GetCustomAttributes(typeof(XmlnsDefinitionAttribute), false)
                .Cast<XmlnsDefinitionAttribute>().ToLookup(a => a.XmlNamespace, a => a.ClrNamespace);
            Dictionary<string, string> lTexts = new Dictionary<string, string>();
            foreach (XElement lItem in lDocument.Root.Elements())
            {
                Assert.Equal(nameof(TranslationItem), lItem.Name.LocalName);
                Assert.Contains(typeof(TranslationItem).Namespace, lXmlns[lItem.Name.NamespaceName]);
                string lKey = (string)lItem.Attribute(lXaml + "Key");
                Assert.Equal(lKey, (string)lItem.Attribute("Key"));
                lTexts.Add(lKey, (string)lItem.Attribute("T"));
            }
            string[] lMissing = TranslatedKeysInTheCode().Where(k => !lTexts.ContainsKey(k) || lTexts[k].Trim().Length == 0).ToArray();
            Assert.Empty(lMissing);
        }

        [Fact]
        public void EverySymbolImageAndTheLogoAreEmbeddedWhereGenericDialogLooksFirst()
        {
            // GenericDialog.ShowDialog: PDefaultAssemblyOfEmbeddedResources +
            // PDefaultPathForEmbeddedImageResources + DetermineImageName(...), and the logo path
            // PrivPItems sets; a miss there ends in the pack-URI lookup, which throws.
            List<string> lNames = Regex.Matches(Source("002_Selneto/src/Framework/WPF/GenericDialog.xaml.cs"), "ImageName = \"([^\"]+)\"")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            lNames.Add(Regex.Match(Source("002_Selneto/src/Applications/CompanySpecificItems/PrivPItems.cs"), "CApplicationLogoMainApplication = \"([^\"]+)\"").Groups[1].Value);
            Assert.Contains("Symbol Error-48.png", lNames);
            foreach (string lName in lNames)
            {
                using (Stream lStream = JSGItems.GetStreamOfEmbeddedResource(CProgram, CRootPath + JSGItems.CResourcesSubDirNameImages + "." + lName))
                {
                    Assert.True(lStream != null, lName);
                    byte[] lHeader = new byte[8];
                    lStream.Read(lHeader, 0, 8);
                    Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, lHeader);
                }
            }
        }

        [Theory]
        [InlineData("Selneto.Applications.A0300.Logo-NorthwindHealth.ico")] // A0400 App.xaml.cs: PDefaultNamespace + ".Logo-NorthwindHealth.ico"
        [InlineData("Selneto.Applications.A0400.Logo-GalraLio.ico")]        // A0400 App.xaml.cs, migration window
        public void WindowIconIsEmbeddedAsAnIcon(string sName)
        {
            // MainWindow reads it with GetManifestResourceStream and JSWPFGItems.GetApplicationIconResource
            // turns it into a System.Drawing.Icon first.
            using (Stream lStream = CProgram.GetManifestResourceStream(sName))
            {
                Assert.NotNull(lStream);
                using (System.Drawing.Icon lIcon = new System.Drawing.Icon(lStream))
                {
                    Assert.True(lIcon.Width > 0);
                }
            }
        }

        [Fact]
        public void SplashScreenImageIsAWpfResourceOfTheProgram()
        {
            // new SplashScreen("_20_Resources/_10_Images/Logo-GalraLio-large.png") reads the lower-cased
            // name from "<assembly>.g.resources" of the program (App.xaml.cs of A0300 and A0400).
            using (Stream lStream = CProgram.GetManifestResourceStream(CProgram.GetName().Name + ".g.resources"))
            using (ResourceReader lReader = new ResourceReader(lStream))
            {
                List<string> lKeys = new List<string>();
                System.Collections.IDictionaryEnumerator lEntry = lReader.GetEnumerator();
                while (lEntry.MoveNext()) { lKeys.Add((string)lEntry.Key); }
                Assert.Contains("_20_resources/_10_images/logo-galralio-large.png", lKeys);
            }
        }
    }
}
