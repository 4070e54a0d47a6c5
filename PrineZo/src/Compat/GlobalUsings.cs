// The implicit usings of a Windows Forms project include System.Net.Http, except on .NET Framework.
global using System.Net.Http;
