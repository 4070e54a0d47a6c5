/*
 * Holds the sign-in form values and signs in through AuthService.Instance. LoginAsync clears the
 * last error, rejects blank fields, then awaits the service and returns true only when it yields a
 * user. On failure ErrorMessage takes the service's LastLoginFailure text, or the generic
 * invalid-password string when that text is blank.
 */
using PrineZo.Security;

namespace PrineZo.ViewModels;

public sealed class LoginViewModel : ViewModelBase
{
	private string _username = string.Empty;
	private string _password = string.Empty;
	private bool _isBusy;
	private string? _errorMessage;

	public string Username
	{
		get => _username;
		set => SetProperty(ref _username, value);
	}

	public string Password
	{
		get => _password;
		set => SetProperty(ref _password, value);
	}

	public bool IsBusy
	{
		get => _isBusy;
		set => SetProperty(ref _isBusy, value);
	}

	public string? ErrorMessage
	{
		get => _errorMessage;
		set => SetProperty(ref _errorMessage, value);
	}

	public async Task<bool> LoginAsync(CancellationToken cancellationToken = default)
    {
        ErrorMessage = null;

        // Whitespace-only input counts as blank, and no sign-in is attempted then.
        if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
        {
            ErrorMessage = "Username and password are required.";
            return false;
        }

        AuthService authService = AuthService.Instance;
        var user = await authService.LoginAsync(Username, Password);
        if (user == null)
        {
            ErrorMessage = string.IsNullOrWhiteSpace(authService.LastLoginFailure)
                ? Strings.Password_Invalid
                : authService.LastLoginFailure;
            return false;
        }

        return true;
    }
}
