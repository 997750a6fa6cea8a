using System;
using System.Reflection;
using System.Runtime.CompilerServices;
//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle("DrariRen DraveVo Middle Layer Common Components")]
[assembly: AssemblyDescription("DrariRen DraveVo Middle Layer Common Components")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("DrariRen")]
[assembly: AssemblyProduct("DrariRen.DraveVo")]
[assembly: AssemblyCopyright("Copyright © DrariRen 2006 - 2011")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		
//
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("1.0.0.0")]
