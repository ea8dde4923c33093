/*
 * Checks that the eight-line settings file, once read by readConfigFile, makes writeNodeConfig
 * write a config.json that holds only the first two lines, port and baud rate, in an exact
 * newline-separated layout.
 */
using System;
using System.IO;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void NodeConfigHoldsThePortAndTheBaudRate()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string configFile = Path.Combine(folder, "BrineRex.cfg");
        File.WriteAllLines(configFile, new[] { "/dev/ttyUSB0", "9600", "24", "13", "6", "17", folder, "UTF-8" });
        string before = Environment.CurrentDirectory;
        try
        {
            // config.json is looked for in the folder only after the folder becomes the current
            // directory, and finally restores the old directory before the folder is deleted.
            Environment.CurrentDirectory = folder;
            BrineRex.config settings = new BrineRex.config(new BrineRex.BrineRex());
            settings.readConfigFile(configFile);
            settings.writeNodeConfig();

            Assert.Equal("{\n\"comPort\" : \"/dev/ttyUSB0\",\n\"baudrate\" : \"9600\"\n}\n", File.ReadAllText(Path.Combine(folder, "config.json")));
        }
        finally
        {
            Environment.CurrentDirectory = before;
            Directory.Delete(folder, true);
        }
    }
}
