using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace WellaRia
{
    public static class CXML
    {
        static volatile bool pause = false;
        static String Path;
        static String Header;
        static String[] Fields;
        static List<String[]> Data = null;

        /// <summary>
        /// Blocks the calling thread by spinning on pause until the selector callback clears it.
        /// That callback must run on another thread, or this never returns.
        /// </summary>
        public static List<String[]> LoadData(String path, String header, String[] fields)
        {
            Path = path;
            Header = header;
            Fields = fields;
            Data = new List<String[]>();

            pause = true;
            Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, new AsyncCallback(EndShowStorageDeviceSelector), null);
            while (pause) ;

            return Data;
        }

        static private void EndShowStorageDeviceSelector(IAsyncResult result)
        {
            // Make temporary variables
            String[] array = new string[Fields.Length];
            List<String[]> returnData = new List<string[]>();

            // Got to the selected device
            StorageDevice device = Guide.EndShowStorageDeviceSelector(result);
            // None when the user cancels the selector or no device is there.
            if (device == null)
            {
                pause = false;
                return;
            }

            // Open a container on the device
            // You can open any folder name you like, but standard is the game name
            StorageContainer container = device.OpenContainer("DalroTor");
            String file = System.IO.Path.Combine(container.Path, Path);

            // Check that user settings exist

            if (!System.IO.File.Exists(file))
            {
                container.Dispose();
                pause = false;
                return;
            }


            //Open stream
            XmlTextReader XMLreader = new XmlTextReader(file);
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            XMLreader.XmlResolver = null;

            //For each element in the file
            while (XMLreader.Read())
            {
                //Stop conditions
                if (XMLreader.NodeType == XmlNodeType.EndElement && XMLreader.Name == Header)
                {
                    // array is reused for every record, so each one is copied when its Header
                    // element closes. A field missing from a record keeps the previous record's
                    // value.
                    String[] copy = new String[array.Length];

                    for (int i = 0; i < array.Length; i++)
                    {
                        copy[i] = array[i];
                    }
                    returnData.Add(copy);
                }
                else
                {
                    for (int i = 0; i < Fields.Length; i++)
                    {
                        if (XMLreader.NodeType == XmlNodeType.Element && XMLreader.Name == Fields[i])
                        {
                            array[i] = XMLreader.ReadString();
                        }
                    }
                }
            }

            XMLreader.Close();

            // Dispose the container, to commit changes
            container.Dispose();

            Data = returnData;
            pause = false;
        }
    }
}
