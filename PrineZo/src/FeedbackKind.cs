namespace PrineZo;

/// <summary>
/// Which kind of feedback a person is sending: a bug in the app, or a feature
/// they would like.
/// </summary>
public enum FeedbackKind
{
    /// <summary>
    /// Bug is 0 and is the default kind.
    /// </summary>
    Bug,
    Feature
}
