/*
 * Renders the system status panel as HTML from a SystemStatusMessage model. The panel is a
 * flex-wrapped grid of half-width cells in which each label cell is followed by its value cell,
 * covering software version, device name, serial number, device type, video lock and
 * software-source flag. ExecuteAsync writes fixed markup with WriteLiteral and model values with
 * Write, in page order, into the view's output. The view engine injects the helper properties
 * before rendering. Warning 1591, for missing XML docs on public members, is disabled here and
 * restored at the end.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(MellaNo.ImageCaptureService.Pages.Shared.Pages_Shared__PartialStatus), @"mvc.1.0.view", @"/Pages/Shared/_PartialStatus.cshtml")]

namespace MellaNo.ImageCaptureService.Pages.Shared {
    #line hidden
    using System;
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
#line 1 "Pages/Shared/_PartialStatus.cshtml"
using MellaNo.ImageCaptureService.PubSub;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// The identifier ties this class to /Pages/Shared/_PartialStatus.cshtml, which is how the view
    /// engine locates the partial. The generic argument fixes Model to SystemStatusMessage, so
    /// callers must pass that type.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Shared/_PartialStatus.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_Shared__PartialStatus : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<MellaNo.ImageCaptureService.PubSub.SystemStatusMessage>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await, which is why warning 1998 is disabled around it; all output is
        /// written synchronously.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            // Label and value cells alternate, and with w-50 on each cell every row holds one
            // label and its value.
            WriteLiteral(@"
<div class=""d-flex flex-row flex-wrap"">
    <a class=""border p-2 w-50 list-group-item-action"">
        EMS Capture Software Version
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        ");
            // Write HTML-encodes the value, so a character such as < in a version or name shows as
            // text rather than markup. A null value writes nothing.
            Write(
#nullable restore
#line 8 "Pages/Shared/_PartialStatus.cshtml"
   Model.SoftwareVersion

#line default
#line hidden
#nullable disable
            );
            WriteLiteral(@"
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        Device Name
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        ");
            Write(
#nullable restore
#line 13 "Pages/Shared/_PartialStatus.cshtml"
   Model.CaptureDeviceName

#line default
#line hidden
#nullable disable
            );
            WriteLiteral(@"
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        Device Serial Number
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        ");
            Write(
#nullable restore
#line 18 "Pages/Shared/_PartialStatus.cshtml"
   Model.CaptureDeviceSerialNumber

#line default
#line hidden
#nullable disable
            );
            WriteLiteral(@"
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        Device Type
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        ");
            // The enum is written by its name, e.g. MagewellXi100D.
            Write(
#nullable restore
#line 23 "Pages/Shared/_PartialStatus.cshtml"
    Model.CaptureDeviceType

#line default
#line hidden
#nullable disable
            );
            WriteLiteral(@"
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        Has Video Lock
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        ");
            // A bool renders as True or False.
            Write(
#nullable restore
#line 28 "Pages/Shared/_PartialStatus.cshtml"
    Model.HasVideoSignalLock

#line default
#line hidden
#nullable disable
            );
            WriteLiteral(@"
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        Is Software Source
    </a>
    <a class=""border p-2 w-50 list-group-item-action"">
        ");
            Write(
#nullable restore
#line 33 "Pages/Shared/_PartialStatus.cshtml"
    Model.IsSoftwareDevice

#line default
#line hidden
#nullable disable
            );
            // Closes the last value cell and the flex container.
            WriteLiteral("\r\n    </a>\r\n</div>\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by the view engine through property injection before ExecuteAsync runs.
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
        /// Typed to SystemStatusMessage so that HTML helpers see the model's members.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<MellaNo.ImageCaptureService.PubSub.SystemStatusMessage> Html { get; private set; }
    }
}
#pragma warning restore 1591
