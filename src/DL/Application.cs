namespace B2Sell.DL
{
    /// <summary>
    /// Names the connection string in Web.config that a DBManager opens.
    /// </summary>
    public enum Application
    {
        Window
    }
}
