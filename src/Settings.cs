/*
 * Holds the user's options as public fields and persists them as XML through XmlSerializer, which
 * writes the public fields. Save writes to a temporary settingsb.cfg first and copies it over
 * settings.cfg only after serialization succeeds. Load reads settings.cfg and returns null on any
 * failure. GetProxy turns the proxy fields into a WebProxy, or null when proxies are off.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;

namespace Multi_Lang_Blaster
{
  [Serializable]
  [Obfuscation(Exclude = true, ApplyToMembers = true)]
  public class Settings
  {
      public enum CaptchaType
      {
          Window,
          DeathByCaptcha
      }

      public string selected_campaign = "Default";
      public List<string> checked_favorites = new List<string>();
      public List<string> checked_current = new List<string>();
      public CaptchaType captcha_type = CaptchaType.Window;
      public string custom_api_key = "";
      
        // scrap options
      public bool generate_safe = false;

      public string search_trends_language = "";

      public bool generate_captions = false;

      /// Misc Option
      public bool generate_google_sentences = false;

      public bool target_related = true;

      public bool also_generate_keywords = false;
      public bool also_generate_competitors = false;

      public bool sort_by_date = true;

      public bool show_suggestions = true;

      /// ----- Proxy Section
      public bool use_proxy = false;
      public string proxy_ip = "";
      public int proxy_port = 80;
      public string proxy_user = "";
      public string proxy_pass = "";

      /// <summary>
      /// Returns null when use_proxy is false or when building the proxy throws, for example on an
      /// address that does not form a valid URI. Credentials are attached only when proxy_user is
      /// non-empty.
      /// </summary>
      public System.Net.WebProxy GetProxy()
      {
          try
          {
              if (!use_proxy)
                  return null;

              System.Net.WebProxy p = new System.Net.WebProxy(proxy_ip.Trim(), proxy_port);

              if (proxy_user == "")
                  return p;

              p.Credentials = new System.Net.NetworkCredential(proxy_user, proxy_pass);
              p.BypassProxyOnLocal = false;

              return p;
          }
          catch (Exception)
          {
              return null;
          }
      }

      /// <summary>
      /// XmlSerializer needs this parameterless constructor to create instances while loading.
      /// </summary>
      public Settings()
      {
      }  
  


      /// <summary>
      /// saves settings configuration
      /// </summary>
      public void Save()
      {
          // The copy step is skipped when serialization fails, so a partly written temporary file
          // never replaces the existing settings.cfg.
          bool failed = false;
          try
          {
             
              XmlSerializer writer = new XmlSerializer(this.GetType());
              // Passing false overwrites any leftover temporary file, and the XML is written as
              // UTF-16.
              using (TextWriter t = new StreamWriter(Win.GetPath("data\\settingsb.cfg"), false, System.Text.Encoding.Unicode))
              {
                  writer.Serialize(t, this);
              }

              
          }
          catch (Exception)
          {
              failed = true;
          }


          if (failed)
              return;
          try
          {
              // This copies with overwrite and then deletes the temporary file; errors here are
              // ignored, so settings.cfg may stay unchanged.
              File.Copy(Win.GetPath("data\\settingsb.cfg"), Win.GetPath("data\\settings.cfg"), true);
              File.Delete(Win.GetPath("data\\settingsb.cfg"));
          }
          catch (Exception)
          {
          }
      }

      /// <summary>
      /// load settings configuration from settings.cfg
      /// </summary>
      /// <returns>The saved settings, or null if they could not be read</returns>
      public Settings Load(string file = "")
      {
          
          try
          {
              
              // The file argument is replaced here, so any path a caller passes has no effect.
              file = Win.GetPath("data\\settings.cfg");

              // Load returns a new instance rather than filling this one, so callers must use the
              // returned value and check it for null.
              XmlSerializer ser = new XmlSerializer(this.GetType());
              using (TextReader r = new StreamReader(file))
              {
                  return (Settings)ser.Deserialize(r);
              }
              

          }
          catch (Exception)
          {
              return null;
          }
      }

  }
}
