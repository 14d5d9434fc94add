/*
 * Checks the add-on's shared helpers as their callers use them: which content properties count as
 * translatable once a configuration is saved, the null-to-empty sequence extension, the cookie
 * helper working on the current request and response, copying property values into a new language
 * branch, and enum display text. xUnit creates a new class instance for every test, so the
 * constructor's reset runs before each one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using DALDAVEL;
using DALDAVEL.API;
using DALDAVEL.Controllers;
using DALDAVEL.Core;
using DALDAVEL.Entity;
using DALDAVEL.HelperRepository;
using DALDAVEL.Models;
using EPiServer.Core;
using Site;
using Xunit;

namespace Tests
{
    /// <summary>The add-on's public helpers where their callers use them.</summary>
    public class HelperTests
    {
        public HelperTests() { TestSite.Reset(); }

        [Fact]
        public void Translatable_properties_are_those_whose_names_are_configured_and_null_for_missing_content()
        {
            // Both definitions are listed in SelectedID, so both names are saved as configured
            // translatable properties.
            var names = new List<DALDAVELTblPropertyDefinition> { new DALDAVELTblPropertyDefinition { pkID = 901, Name = "Heading" }, new DALDAVELTblPropertyDefinition { pkID = 902, Name = "TeaserText" } };
            var configuration = TestSite.Configuration();
            configuration.SelectedID = new[] { 901, 902 };
            TestSite.Repository().SaveConfigurations(configuration, names);

            // The start page yields only Heading and the teaser block only TeaserText, so a
            // configured name counts only for content that actually has a property of that name.
            Assert.Equal(new[] { "Heading" }, DALDAVELCommonHelper.GetTranslatableProperties(TestSite.StartPage).Select(p => p.Name));
            Assert.Equal(new[] { "TeaserText" }, DALDAVELCommonHelper.GetTranslatableProperties(TestSite.TeaserBlock).Select(p => p.Name));
            // 999 has no content behind it, and the helper is expected to return null rather than
            // an empty list.
            Assert.Null(DALDAVELCommonHelper.GetTranslatableProperties(999));

            // Forty parallel lookups must each get the same single property, which covers many
            // requests asking at the same time.
            var atOnce = new List<PropertyData>[40];
            System.Threading.Tasks.Parallel.For(0, atOnce.Length, i => atOnce[i] = DALDAVELCommonHelper.GetTranslatableProperties(TestSite.StartPage));
            Assert.All(atOnce, properties => Assert.Equal(new[] { "Heading" }, properties.Select(p => p.Name)));
        }

        [Fact]
        public void OrEmptyIfNull_gives_an_empty_sequence_for_null_only()
        {
            // The cast gives the null a static type so the extension method binds, and calling it
            // on null must not throw.
            Assert.Empty(((IEnumerable<int>)null).OrEmptyIfNull());
            Assert.Equal(new[] { 1, 2 }, new[] { 1, 2 }.OrEmptyIfNull());
        }

        [Fact]
        public void Cookies_are_set_for_thirty_days_http_only_read_and_deleted_by_expiry()
        {
            DALDAVELCookieHelper.Set("BaseUrl", "http://service");
            var set = HttpContext.Current.Response.Cookies["BaseUrl"];
            Assert.Equal("http://service", set.Value);
            Assert.True(set.HttpOnly);
            // The lower bound of 29.9 days leaves about 2.4 hours of slack below thirty days, and
            // the upper bound is computed after Set, so the expiry must be thirty days from the
            // moment Set ran.
            Assert.InRange(set.Expires, DateTime.Now.AddDays(29.9), DateTime.Now.AddDays(30));

            // The value has padding and markup, and Get is expected to trim it and HTML-encode it
            // to "fr&lt;b&gt;". A missing name gives an empty string, not null.
            HttpContext.Current.Request.Cookies.Add(new HttpCookie("Lang", " fr<b> "));
            HttpContext.Current.Request.Cookies.Add(new HttpCookie("Other", "x"));
            Assert.Equal("fr&lt;b&gt;", DALDAVELCookieHelper.Get("Lang"));
            Assert.Equal("", DALDAVELCookieHelper.Get("Missing"));
            Assert.True(DALDAVELCookieHelper.Exists("Lang"));

            // Deletion shows up as a response cookie whose expiry is already past. DeleteAll also
            // covers "Other", which was only ever in the request.
            DALDAVELCookieHelper.Delete("Lang");
            Assert.True(HttpContext.Current.Response.Cookies["Lang"].Expires < DateTime.Now);
            DALDAVELCookieHelper.DeleteAll();
            Assert.True(HttpContext.Current.Response.Cookies["Other"].Expires < DateTime.Now);
        }

        [Fact]
        public void Default_property_data_copies_language_specific_values_between_objects_of_the_same_type_only()
        {
            // The target is a new Swedish branch of the start page. The content area set on it
            // beforehand must survive the copy, while Heading and Tags take the source values.
            var source = TestSite.Content.Get<IContent>(new ContentReference(TestSite.StartPage));
            var target = (StartPage)TestSite.Content.CreateLanguageBranch<StartPage>(new ContentReference(TestSite.StartPage), new CultureInfo("sv"));
            var area = new ContentArea();
            target.MainContentArea = area;

            target.InitializeDefaultPropertyData(source);
            Assert.Equal(((StartPage)source).Heading, target.Heading);
            Assert.Equal(((StartPage)source).Tags, target.Tags);
            Assert.Same(area, target.MainContentArea);

            var other = (StartPage)TestSite.Content.CreateLanguageBranch<StartPage>(new ContentReference(TestSite.StartPage), new CultureInfo("sv"));
            // The About page is a StandardPage, so copying from it into a StartPage branch leaves
            // Heading unset.
            other.InitializeDefaultPropertyData(TestSite.Content.Get<IContent>(new ContentReference(TestSite.AboutPage)));
            Assert.Null(other.Heading);
        }

        [Fact]
        public void Enum_descriptions_are_the_display_text_or_the_name()
        {
            // InProgress comes back with its spaced display text, while Completed comes back as
            // its own name.
            Assert.Equal("In Progress", DALDAVELProjectsController.GetDescriptionFromEnum(DALDAVELEnumConfig.ProjectStatusEnum.InProgress));
            Assert.Equal("Completed", DALDAVELProjectsController.GetDescriptionFromEnum(DALDAVELEnumConfig.ProjectStatusEnum.Completed));
        }
    }
}
