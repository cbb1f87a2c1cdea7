using ZAP.Core;

// The component of this assembly, found by ZComponent.FindAllComponents through this attribute.
[assembly: ZComponent(typeof(LibraryBrowser2.LibraryStyles.Component))]
