/*
 * Queries an activation web service with GET requests whose parameters are appended to a fixed
 * base URL. GetRegistration and GetExpiry turn failures into an empty string or DateTime.MinValue.
 * ActivateOnline builds a password from random digits placed around a CRC32 of company, serial and
 * registration number, and returns the raw reply. Every call goes through GetValue, which blocks
 * on the request and returns an empty string on any exception.
 */
using System;
using System.Net.Http;
using System.Text;

namespace DrasaLio.Licensing;

public static class WebClient
{
    private const string URL = "https://activation.example/api/activation/";
    private const string GET_REGISTRATION_NUMBER = "GetRegistration";
    private const string GET_EXPIRY = "GetExpiry";
    private const string ACTIVATE = "ActivateLive";
    const int ACTIVATE_FRESH = 1;
    const int ACTIVATE_EXISTING = 2;

    public static string GetRegistration(string serialNumber, string version)
    {
        var postData = "?SerialNumber=" + serialNumber + "&QueryVersion=" + version + "&password=YOUR_QUERY_PASSWORD";
        var result = GetValue(GET_REGISTRATION_NUMBER, postData);
        
        // Replies that start with "Error: " count as no registration, the same as blank ones.
        if (string.IsNullOrWhiteSpace(result) || result.StartsWith("Error: "))
        {
            result = "";
        }
        return result.Trim();
    }

    public static DateTime GetExpiry(string serialNumber, string version)
    {
        var postData = "?SerialNumber=" + serialNumber + "&QueryVersion=" + version + "&password=YOUR_QUERY_PASSWORD";
        var result = GetValue(GET_EXPIRY, postData);

        DateTime date = DateTime.MinValue;
        if (!string.IsNullOrWhiteSpace(result))
        {
            try
            {
                // An unparsable reply leaves DateTime.MinValue, the same result as no reply at
                // all.
                date = DateTime.Parse(result);

            }
            catch { }
        }

        return date;
    }

    public static string ActivateOnline(string serialNumber, string registrationNumber, string company, string contact, string email, string appName, string version, bool reactivate)
    {
        var companyName = company;

        Random rnd = new Random();
        var checkString = Library.CRC32.ComputeChecksum(companyName + serialNumber.Trim() + registrationNumber).ToString();
        var r1 = rnd.Next(0, 10).ToString();
        var r2 = rnd.Next(0, 10).ToString();
        var r3 = rnd.Next(0, 10).ToString();
        var r4 = rnd.Next(0, 10).ToString();
        var r5 = rnd.Next(0, 10).ToString();

        // The password is three random digits, then the CRC32 in decimal, then two random digits,
        // so "123" + "4567" + "89" gives "123456789".
        var pw = r1 + r2 + r3 + checkString + r4 + r5;

        int activationLevel;
        // Reactivation sends level 2 and a fresh activation sends level 1.
        if (reactivate)
        {
            activationLevel = ACTIVATE_EXISTING;
        }
        else
        {
            activationLevel = ACTIVATE_FRESH;
        }

        var postData = "?activationlevel=" + activationLevel + "&SerialNumber=" + serialNumber + "&RegNumber=" + registrationNumber +
            "&OEMCompany=" + company + "&Company=" + company + "&Contact=" + contact + "&Email=" + email + 
            "&AppName=" + appName + "&QueryVersion=" + version + "&ComputerName=" + Environment.MachineName + "&Product=SDK.NET&password=" + pw;
        
        return GetValue(ACTIVATE, postData);
    }

    public static string GetValue(string function, string postData)
    {
        var result = "";
        try
        {
            var url = URL + function + postData;

            HttpClient client = new HttpClient()
            {
                Timeout = TimeSpan.FromMilliseconds(50000)
            };
            
            // Blocks on the async call through Result. A timeout after 50 seconds or a network
            // failure lands in the catch and leaves the result empty.
            var response = client.GetAsync(url).Result;

            // The encoding for the retrieved web document is "windows-1252";
            Encoding encodingUsed = CodePagesEncodingProvider.Instance.GetEncoding(1252);
            var responseStream = new System.IO.StreamReader(response.Content.ReadAsStream(), encodingUsed);
            result = responseStream.ReadToEnd();
            responseStream.Close();
        }
        catch (Exception)
        {
        }

        // The response body is returned whatever the HTTP status.
        return result;
    }
}
