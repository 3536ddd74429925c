using System.Runtime.CompilerServices;

// The tests drive the Chrome download handler directly (its control needs a display).
[assembly: InternalsVisibleTo("Browser.Tests")]
