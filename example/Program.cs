using System;
using PRIDALIN.TeleData;

namespace Example
{
    /// <summary>
    /// Reads request lines from standard input and answers each with its wire form, or with a
    /// failed response when the line cannot be parsed. Run it from bin/.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // An empty folder puts the log file beside the program.
            Log log = new Log("example", "", "", "Example");
            log.SetDestination(Log.eCategory.Info, Log.eDestination.Console | Log.eDestination.File);
            log.Start();

            Languages languages = new Languages();
            foreach (LanguagesItem language in languages.Values)
            {
                log.Write("Language " + language.ID + ": " + language.ToString(), Log.eCategory.Info);
            }
            LangItems lang = new LangItems(args.Length > 0 ? args[0] : "enu");
            log.Write(lang[1].Value, Log.eCategory.Info);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    Request request = new Request(line);
                    log.Write(request.ToString(), Log.eCategory.Info);
                    Console.Write(request.Message);
                }
                catch (Exception e)
                {
                    log.Write(line, e, Log.eCategory.Error);
                    Console.Write(new Response(e.Message).Message);
                }
            }

            log.Dispose();
        }
    }
}
