namespace SettingsLauncher
{
    /// <summary>
    /// A player nickname as settings.json stores it.
    /// </summary>
    public class Nickname
    {
        public int id { get; set; }
        public string Name { get; set; }
        public bool LastUsed { get; set; }
        public string Password { get; set; }

        public void SetPassword(string password)
        {
            Password = password;
        }
    }
}
