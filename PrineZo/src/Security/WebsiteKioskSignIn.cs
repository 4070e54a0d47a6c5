namespace PrineZo
{
    /// <summary>
    /// The answer to a kiosk or My Information sign-in (UsersDatabase.SignInForKiosk and
    /// CheckPasswordForKiosk): who signed in, or why not. Message is empty when Ok.
    /// </summary>
    public sealed class WebsiteKioskSignIn
    {
        public bool Ok { get; set; }
        public string Message { get; set; } = string.Empty;
        public int UserId { get; set; }
        public int PersonId { get; set; }
        public string RoleName { get; set; } = string.Empty;
        public bool IsAdmin { get; set; }
    }
}
