/*
 * Wraps the activation record's web traffic: `ReportUsage` and `Fetch` build parallel name and
 * value arrays and hand them to `SendRequest`, which POSTs them to a URL derived from `BaseUrl`
 * and unwraps an XML reply. `Fetch` decrypts that reply into `Payload`, while `IsRegistered` reads
 * and writes bit 1024 of `Flags`.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Xml;

namespace App
{
  internal sealed partial class ActivationRecord
  {
    /// <summary>
    /// Does nothing once activated, and swallows every exception, so a failed report never reaches
    /// the caller.
    /// </summary>
    internal void ReportUsage()
    {
      if (isActivated)
          return;
      try
      {
        // 536870912 is 0x20000000, bit 29; the report is sent only while that bit is clear.
        if (((int) Flags & 536870912) != 536870912)
        {
          string[] strArray1 = new string[3]
          {
            StringResources.ReadString(18601),
            StringResources.ReadString(18624),
            StringResources.ReadString(18659)
          };
          // Values pair with the names above by position, so both arrays must keep the same length
          // and order.
          string[] strArray2 = new string[3]
          {
            this.EncryptString(this.Endpoint),
            StaticHolder140.Call(this.Serialize()),
            this.Identifier
          };
          this.SendRequest(StringResources.ReadString(18740), strArray1, strArray2);
        }
      }
      catch
      {
      }
    }

    public StateKind2 Fetch(string p)
    {
      // Uses an empty version string.
      return this.Fetch(p, string.Empty);
    }

    public StateKind2 Fetch(string p, string ver)
    {
      try
      {
        // A key path rejected by `CheckKeyPath` returns `InvalidKey` before any request is made.
        if (!CheckKeyPath(p))
          return StateKind2.InvalidKey;
        string[] strArray1 = new string[4]
        {
          StringResources.ReadString(18761),
          StringResources.ReadString(18624),
          StringResources.ReadString(18774),
          StringResources.ReadString(18659)
        };
        string[] strArray2 = new string[4]
        {
          this.EncryptString(p),
          StaticHolder140.Call(this.Serialize()),
          this.EncryptString(ver),
          this.Identifier
        };
        string s = this.SendRequest(StringResources.ReadString(18791), strArray1, strArray2);
        string xml = this.DecryptString(s);
        // A null or empty decrypted reply falls through to `Failed`, as does any exception.
        if (xml != null && xml.Length > 0)
        {
          this.Payload = Encoding.UTF8.GetBytes(xml);
          return StateKind2.Success;
        }
      }
      catch
      {
      }
      return StateKind2.Failed;
    }

    public void ConfigureRequest(HttpWebRequest request)
    {
    }

    /// <summary>
    /// Throws when `BaseUrl` is null or empty; otherwise POSTs the encoded pairs and returns the
    /// text of the reply's document element, or an empty reply unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    public string SendRequest(string pMethod, string[] kName, string[] kVal)
    {
      if (this.BaseUrl == null || this.BaseUrl.Length <= 0)
        throw new Exception(StringResources.ReadString(18820));
      string requestUriString = CodecUtilities.ReplaceSeparator(this.BaseUrl, pMethod);
      HttpWebRequest httpWebRequest = (HttpWebRequest) HttpWebRequest.Create(requestUriString);
      this.ConfigureRequest(httpWebRequest);
      httpWebRequest.ContentType = StringResources.ReadString(18956);
      httpWebRequest.Method = StringResources.ReadString(18965);
      byte[] bytes = Encoding.UTF8.GetBytes(CodecUtilities.BuildEncodedList(kName, kVal));
      // `HttpWebRequest` needs `ContentLength` set before the request stream is opened.
      httpWebRequest.ContentLength = (long) bytes.Length;
      if (bytes.Length > 0)
      {
        Stream requestStream = httpWebRequest.GetRequestStream();
        requestStream.Write(bytes, 0, bytes.Length);
        requestStream.Close();
      }
      WebResponse response = httpWebRequest.GetResponse();
      StreamReader streamReader = new StreamReader(response.GetResponseStream());
      string str = streamReader.ReadToEnd();
      if (str.Length > 0)
      {
        try
        {
          XmlDocument xmlDocument = new XmlDocument();
          xmlDocument.LoadXml(str);
          str = xmlDocument.DocumentElement.InnerText;
        }
        catch
        {
          // A reply that is not well-formed XML surfaces as a plain `Exception`, losing the
          // parser's error.
          throw new Exception(StringResources.ReadString(19032));
        }
      }
      return str;
    }

    public bool IsRegistered
    {
      get
      {
        // `TryActivate2` runs on every read, before bit 1024 of `Flags` is tested.
        bool flag = this.TryActivate2();
        return ((int) this.Flags & 1024) == 1024 == true;
      }
      set
      {
        // Changing registration requires an initialized record.
        if (!this.Initialized)
          throw new Exception(StringResources.ReadString(17928));
        if (value)
        {
          this.Flags = (AccessFlags) unchecked ((int) this.Flags | 1024);
        }
        else
        {
          // -1025 is ~1024, so only bit 10 is cleared: for example, flags 1025 become 1.
          this.Flags = (AccessFlags) unchecked ((int) this.Flags & -1025);
        }
      }
    }
  }
}
