/*
 * Nine kinds of connect text, from Name to Scan.
 */
namespace PrineZo;

public enum ConnectTextKind
{
    Name,
    Title,
    Purpose,
    Url,
    Times,
    Footer,
    Goal,
    Thanks,
    Scan
}
