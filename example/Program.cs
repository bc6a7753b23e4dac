using PriraVio.DefReader;
using System;

// Parses a definition file with the constants given on the command line, links it and saves the result.
if (args.Length < 2)
{
    Console.WriteLine("usage: dotnet run --project example -- <definition file> <output file> [constants...]");
    return 1;
}

DefValueArray definitions = DefValueParser.Get(args[0], true, null, args[2..]);
definitions.FinishLoading(definitions.Children);

DefValueWriter writer = new DefValueWriter();
writer.Write(definitions);
writer.Save(args[1]);
Console.WriteLine("Saved " + definitions.Children.Count + " definitions to " + args[1]);
return 0;
