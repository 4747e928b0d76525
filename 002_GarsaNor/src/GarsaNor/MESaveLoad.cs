using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace GarsaNor
{
    /// <summary>
    /// Saves and loads data as XML, one folder per container and player under the user's
    /// local application data. Like XNA's storage, the Start calls only ask: the next Update
    /// carries the request out.
    /// </summary>
    public class MESaveLoad : GameComponent
    {
        private enum Request
        {
            None,
            Save,
            Load,
            Create
        }

        private Request request = Request.None;
        private string container;
        private string file;
        private object saveData;
        private Type dataType;
        private PlayerIndex player;
        private object data;

        /// <summary>
        /// Called once a load is done, whether or not it found any data.
        /// </summary>
        public MESaveLoadEvent loadComplete;

        /// <summary>
        /// The last loaded data, null if the file was missing or unreadable.
        /// </summary>
        public object Data
        {
            get { return data; }
        }

        public MESaveLoad(Game game)
            : base(game)
        {
        }

        public void StartSave(string container, string file, object data, Type type, PlayerIndex player)
        {
            Ask(Request.Save, container, file, type, player);
            saveData = data;
        }

        public void StartLoad(string container, string file, Type type, PlayerIndex player)
        {
            Ask(Request.Load, container, file, type, player);
        }

        public void StartCreate(string container, string file, PlayerIndex player)
        {
            Ask(Request.Create, container, file, null, player);
        }

        private void Ask(Request request, string container, string file, Type type, PlayerIndex player)
        {
            this.request = request;
            this.container = container;
            this.file = file;
            this.dataType = type;
            this.player = player;
        }

        public override void Update(GameTime gameTime)
        {
            //Take the request first, so that loadComplete may ask for another
            Request current = request;
            request = Request.None;

            if (current != Request.None)
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                    "SavedGames", container, player.ToString());
                string path = Path.Combine(folder, file);

                switch (current)
                {
                    case Request.Save:
                        Directory.CreateDirectory(folder);
                        using (FileStream stream = File.Create(path))
                        {
                            new XmlSerializer(dataType).Serialize(stream, saveData);
                        }
                        break;

                    case Request.Load:
                        data = null;
                        try
                        {
                            using (FileStream stream = File.OpenRead(path))
                            {
                                data = new XmlSerializer(dataType).Deserialize(stream);
                            }
                        }
                        catch (Exception)
                        {
                            //A missing or unreadable file leaves no data
                            data = null;
                        }
                        if (loadComplete != null)
                            loadComplete(this);
                        break;

                    case Request.Create:
                        Directory.CreateDirectory(folder);
                        File.Create(path).Dispose();
                        break;
                }
            }

            base.Update(gameTime);
        }
    }
}
