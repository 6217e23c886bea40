using System;
using System.IO;
using BelmeRex.WebServiceDataAccessRemotingObject;
using Xunit;

public class VirtualDirectoryTests
{
    // The proxies read VirtualDirectory.txt from the application's base directory into their URLs;
    // an empty file leaves the directory as it was.
    [Fact]
    public void ReadVirtualDirectoryTakesTheFirstLineAndIgnoresAnEmptyFile()
    {
        // the code appends the name to BaseDirectory as it is (the test host gives it without a trailing slash)
        string file = AppDomain.CurrentDomain.BaseDirectory + "VirtualDirectory.txt";
        try
        {
            File.WriteAllText(file, "  OtherWeb  \r\nsecond line\r\n");
            DataAccess.ReadVirtualDirectory();
            Assert.Equal("OtherWeb", DataAccess.VirtualDirectory);

            File.WriteAllText(file, "");
            DataAccess.ReadVirtualDirectory();
            Assert.Equal("OtherWeb", DataAccess.VirtualDirectory);
        }
        finally
        {
            File.WriteAllText(file, "BusinessWeb");
            DataAccess.ReadVirtualDirectory();
            File.Delete(file);
        }
    }
}
