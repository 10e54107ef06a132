// The tests reach the library's internal classes (such as SwimErrorLog.ExifPropertyItem).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
