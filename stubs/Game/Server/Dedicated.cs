// Stand-in for the game Valheim's dedicated server start: FejdStartup's reading of the server's command line.
using System;
using System.Linq;
using UnityEngine;

public partial class FejdStartup
{
    // -world, -password, -public (1 or 0), -savedir, as a dedicated server reads them before its main scene loads.
    // A public server needs a valid password, else it quits.
    public bool ParseServerArguments()
    {
        string[] args = Environment.GetCommandLineArgs();
        string worldName = "Dedicated";
        string password = "";
        bool openServer = true;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "-world":
                    worldName = value;
                    break;
                case "-password":
                    password = value;
                    break;
                case "-public":
                    openServer = value == "1";
                    break;
                case "-savedir":
                    Utils.SetSaveDataPath(value);
                    break;
            }
        }
        // A new world gets a random seed name, as the game's World.GenerateSeed makes it.
        var random = new System.Random();
        string seed = new string(Enumerable.Range(0, 10).Select(_ => "abcdefghijklmnpqrstuvwxyzABCDEFGHIJKLMNPQRSTUVWXYZ023456789"[random.Next(58)]).ToArray());
        var world = new World { m_name = worldName, m_seedName = seed };
        if (openServer && !IsPublicPasswordValid(password, world))
        {
            ZLog.LogError("Error bad password");
            Application.Quit();
            return false;
        }
        ZLog.Log("Dedicated server: world " + worldName + ", public " + openServer);
        return true;
    }
}
