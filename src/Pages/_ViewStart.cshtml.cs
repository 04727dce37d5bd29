/*
 * Runs before every Razor view under Pages and its subfolders and sets the layout of each to
 * _Layout. Every page is therefore wrapped in that shared layout unless the page assigns Layout
 * itself, since its own assignment runs later. The namespace imports in the namespace block bring
 * the service's namespaces into scope here. ExecuteAsync does nothing but assign Layout. Warning
 * 1591, for missing XML docs on public members, is suppressed and then restored at the end.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(MellaNo.ImageCaptureService.Pages.Pages__ViewStart), @"mvc.1.0.view", @"/Pages/_ViewStart.cshtml")]

namespace MellaNo.ImageCaptureService.Pages {
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Microsoft.AspNetCore.Diagnostics;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService;

#line default
#line hidden
#nullable disable
    
    #line 2 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.Pages;

#line default
#line hidden
#nullable disable
    
    #line 3 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.PubSub;

#line default
#line hidden
#nullable disable
    
    #line 4 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.Helpers;

#line default
#line hidden
#nullable disable
    
    #line 5 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.Exceptions;

#line default
#line hidden
#nullable disable
    
    #line 6 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.Controllers;

#line default
#line hidden
#nullable disable
    
    #line 7 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.Interfaces;

#line default
#line hidden
#nullable disable
    
    #line 8 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.Pages.Shared;

#line default
#line hidden
#nullable disable
    
    #line 9 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.Services;

#line default
#line hidden
#nullable disable
    
    #line 10 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.Services.TriggerDevices;

#line default
#line hidden
#nullable disable
    
    #line 11 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.Services.VideoDevices;

#line default
#line hidden
#nullable disable
    
    #line 12 "Pages/_ViewStart.cshtml"
using MellaNo.ImageCaptureService.SignalR;

#line default
#line hidden
#nullable disable
#nullable restore
    /// <summary>
    /// The identifier ties this class to /Pages/_ViewStart.cshtml. The framework finds view-start
    /// files by that name in the folder hierarchy of the page being rendered.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/_ViewStart.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages__ViewStart : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// There is no await inside, hence the 1998 suppression. The only work is assigning Layout,
        /// which the view engine reads once this method returns.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 3 "Pages/_ViewStart.cshtml"
  
    // This is a layout name, not a path: the view engine searches its usual locations, such as
    // Pages/Shared, for _Layout.cshtml. Renaming or moving that file breaks every page that
    // inherits this setting.
    Layout = "_Layout";

#line default
#line hidden
#nullable disable
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view engine sets these helpers through property injection before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// The model type is dynamic because a view-start file has no model of its own.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
