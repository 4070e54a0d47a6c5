/*
 * Supplies built-in wording for a four-step visitor welcome, chosen by channel and language.
 * TextFor clamps the step and reduces the language to one of four codes through LanguageCode. It
 * then hands off to Email or Sms, whose switches return subject and body templates with brace
 * placeholders such as {FirstName} left unfilled. EmailFooter builds the closing lines from
 * settings and fills only {ChurchName}.
 */
using System;

namespace PrineZo;

public readonly struct VisitorWelcomeDefaultText
{
    /// <summary>
    /// Null arguments become empty strings, but a default-constructed value skips this constructor
    /// and holds nulls.
    /// </summary>
    public VisitorWelcomeDefaultText(string subject, string body)
    {
        Subject = subject ?? string.Empty;
        Body = body ?? string.Empty;
    }

    public string Subject { get; }
    public string Body { get; }
}

public static class VisitorWelcomeCopy
{
    public static string LanguageCode(string cultureName)
    {
        // Only the leading letters matter, so "es-MX", "ES" and " es " all give "es", while null,
        // empty or any unlisted culture falls to "en".
        string value = (cultureName ?? string.Empty).Trim().ToLowerInvariant();
        if (value.StartsWith("es", StringComparison.Ordinal))
        {
            return "es";
        }

        if (value.StartsWith("pt", StringComparison.Ordinal))
        {
            return "pt";
        }

        if (value.StartsWith("ko", StringComparison.Ordinal))
        {
            return "ko";
        }

        return "en";
    }

    public static VisitorWelcomeDefaultText TextFor(string channel, int stepNumber, string languageCode)
    {
        // Step 0, step 5 or a negative number becomes step 1, so the switches below see only 1 to
        // 4.
        int step = stepNumber is >= 1 and <= 4 ? stepNumber : 1;
        // Because the argument goes through LanguageCode, a caller can pass either a short code or
        // a full culture name such as "pt-BR".
        string language = LanguageCode(languageCode);
        // Any channel other than "sms", null included, gets email text.
        bool sms = string.Equals(channel, "sms", StringComparison.OrdinalIgnoreCase);
        return sms ? Sms(language, step) : Email(language, step);
    }

    public static string EmailFooter(VisitorWelcomeSettings settings, string churchName)
    {
        // A null settings object is treated like one with no note and no postal address.
        string footer = (settings?.UnsubscribeNote ?? string.Empty).Trim();
        if (footer.Length == 0)
        {
            // This default carries its own {ChurchName} placeholder, which the next line fills
            // just as it would in a custom note.
            footer = "You received this because you asked {ChurchName} to email you. Reply Unsubscribe to stop these emails.";
        }

        // The replacement is ordinal and case-sensitive, so "{churchname}" stays as typed, and a
        // blank church name becomes "our church".
        footer = footer.Replace("{ChurchName}", string.IsNullOrWhiteSpace(churchName) ? "our church" : churchName.Trim(), StringComparison.Ordinal);
        string postalAddress = (settings?.PostalAddress ?? string.Empty).Trim();
        // When a postal address is present, it goes on its own line after the note.
        return postalAddress.Length == 0 ? footer : footer + "\n" + postalAddress;
    }

    /// <summary>
    /// Each language block maps steps 1 to 3 explicitly and lets the discard arm serve step 4, the
    /// only other step TextFor passes.
    /// </summary>
    private static VisitorWelcomeDefaultText Email(string language, int step)
    {
        if (language == "es")
        {
            // The Spanish, Portuguese and Korean subjects and bodies use the same placeholders as
            // the English ones, so one set of values fills any language.
            return step switch
            {
                1 => new VisitorWelcomeDefaultText("Bienvenido, {FirstName}", "Hola {FirstName},\n\nNos alegra que haya estado con nosotros el {VisitDate}. El domingo hay un saludo, un tiempo de alabanza y un mensaje de la Biblia. Los horarios son {ServiceTimes}.\n\nPuede conocernos en {WebsiteUrl}.\n\n{StaffName}\n{ChurchName}"),
                2 => new VisitorWelcomeDefaultText("Grupos y ministerios", "Hola {FirstName},\n\nUna buena forma de seguir es un grupo o un ministerio. Hay lugares para servir, estudiar y conocer personas.\n\n{StaffName} puede orientarle. Escriba o pase por {ChurchName}.\n\n{WebsiteUrl}"),
                3 => new VisitorWelcomeDefaultText("Nos gustaria verle de nuevo", "Hola {FirstName},\n\nQueremos invitarle a volver. El domingo le esperamos en {ServiceTimes}.\n\nVenga como esta. {StaffName} estara contento de saludarle en {ChurchName}."),
                _ => new VisitorWelcomeDefaultText("Como ha estado desde su visita", "Hola {FirstName},\n\nPasaron unos dias desde el {VisitDate}. Queremos saber como le fue y si podemos ayudar.\n\nResponda a este correo o hable con {StaffName}.\n\n{ChurchName}")
            };
        }

        if (language == "pt")
        {
            return step switch
            {
                1 => new VisitorWelcomeDefaultText("Bem-vindo, {FirstName}", "Ola {FirstName},\n\nFicamos felizes com a sua visita em {VisitDate}. No domingo ha uma recepcao, um tempo de louvor e uma mensagem da Biblia. Os horarios sao {ServiceTimes}.\n\nVoce pode nos encontrar em {WebsiteUrl}.\n\n{StaffName}\n{ChurchName}"),
                2 => new VisitorWelcomeDefaultText("Grupos e ministerios", "Ola {FirstName},\n\nUm proximo passo e um grupo ou um ministerio. Ha lugares para servir, estudar e conhecer pessoas.\n\n{StaffName} pode orientar. Escreva ou passe na {ChurchName}.\n\n{WebsiteUrl}"),
                3 => new VisitorWelcomeDefaultText("Queremos ver voce de novo", "Ola {FirstName},\n\nQueremos convidar voce a voltar. No domingo esperamos voce em {ServiceTimes}.\n\nVenha como esta. {StaffName} tera alegria em cumprimentar voce na {ChurchName}."),
                _ => new VisitorWelcomeDefaultText("Como voce tem estado", "Ola {FirstName},\n\nJa se passaram alguns dias desde {VisitDate}. Queremos saber como foi e se podemos ajudar.\n\nResponda a este e-mail ou fale com {StaffName}.\n\n{ChurchName}")
            };
        }

        if (language == "ko")
        {
            return step switch
            {
                1 => new VisitorWelcomeDefaultText("{FirstName}님, 환영합니다", "{FirstName}님, 안녕하세요.\n\n{VisitDate}에 함께해 주셔서 감사합니다. 주일에는 따뜻한 인사와 찬양, 성경 말씀이 있습니다. 예배 시간은 {ServiceTimes}입니다.\n\n교회 안내는 {WebsiteUrl}에서 볼 수 있습니다.\n\n{StaffName}\n{ChurchName}"),
                2 => new VisitorWelcomeDefaultText("모임과 사역", "{FirstName}님, 안녕하세요.\n\n다음 걸음으로 소그룹이나 사역을 권합니다. 섬기고, 말씀을 나누고, 사람을 만날 자리가 있습니다.\n\n{StaffName}이 안내할 수 있습니다. {ChurchName}으로 연락해 주세요.\n\n{WebsiteUrl}"),
                3 => new VisitorWelcomeDefaultText("다시 오시면 좋겠습니다", "{FirstName}님, 안녕하세요.\n\n다시 오시도록 초대합니다. 주일 예배는 {ServiceTimes}입니다.\n\n편한 모습으로 오시면 됩니다. {StaffName}이 {ChurchName}에서 반갑게 맞이하겠습니다."),
                _ => new VisitorWelcomeDefaultText("방문 이후가 궁금합니다", "{FirstName}님, 안녕하세요.\n\n{VisitDate} 방문 이후 며칠이 지났습니다. 어떻게 지내시는지, 도울 일이 있는지 여쭙습니다.\n\n이 메일에 답하시거나 {StaffName}에게 알려 주세요.\n\n{ChurchName}")
            };
        }

        // English is reached for "en", the only value LanguageCode returns besides the three codes
        // tested above.
        return step switch
        {
            1 => new VisitorWelcomeDefaultText("Welcome, {FirstName}", "Hi {FirstName},\n\nWe are glad you were with us on {VisitDate}. On a Sunday you can expect a warm hello, a time of worship, and a message from the Bible. Service times are {ServiceTimes}.\n\nYou can find us at {WebsiteUrl}.\n\n{StaffName}\n{ChurchName}"),
            2 => new VisitorWelcomeDefaultText("Groups and ministries", "Hi {FirstName},\n\nA good next step is a group or a ministry. There are places to serve, to study, and to get to know people.\n\n{StaffName} can help you find one. Write back or stop by {ChurchName}.\n\n{WebsiteUrl}"),
            3 => new VisitorWelcomeDefaultText("We would like to see you again", "Hi {FirstName},\n\nWe would like to invite you back. Sunday services are {ServiceTimes}.\n\nCome as you are. {StaffName} would be glad to say hello at {ChurchName}."),
            _ => new VisitorWelcomeDefaultText("How has it been since your visit", "Hi {FirstName},\n\nIt has been a little while since {VisitDate}. We would like to know how you are and whether we can help.\n\nReply to this email or talk with {StaffName}.\n\n{ChurchName}")
        };
    }

    /// <summary>
    /// SMS templates have no subject, so each is built with an empty one, and each body is a single
    /// line.
    /// </summary>
    private static VisitorWelcomeDefaultText Sms(string language, int step)
    {
        if (language == "es")
        {
            // These bodies use only characters in SmsSegmentCounter's GSM-7 tables, with each
            // brace counting as two units, so an unfilled template is measured against the
            // 160-unit limit.
            return step switch
            {
                1 => new VisitorWelcomeDefaultText(string.Empty, "Hola {FirstName}, bienvenido. Culto: {ServiceTimes}. {WebsiteUrl}"),
                2 => new VisitorWelcomeDefaultText(string.Empty, "Hola {FirstName}, hay grupos y ministerios. {StaffName} puede orientar."),
                3 => new VisitorWelcomeDefaultText(string.Empty, "Hola {FirstName}, nos gustaria verle de nuevo. {ServiceTimes}."),
                _ => new VisitorWelcomeDefaultText(string.Empty, "Hola {FirstName}, como estuvo su visita? Escriba a {StaffName}.")
            };
        }

        // As with Spanish, the Portuguese bodies are written without accented letters and stay
        // within the GSM-7 tables before placeholders are filled.
        if (language == "pt")
        {
            return step switch
            {
                1 => new VisitorWelcomeDefaultText(string.Empty, "Ola {FirstName}, bem-vindo. Culto: {ServiceTimes}. {WebsiteUrl}"),
                2 => new VisitorWelcomeDefaultText(string.Empty, "Ola {FirstName}, ha grupos e ministerios. {StaffName} pode ajudar."),
                3 => new VisitorWelcomeDefaultText(string.Empty, "Ola {FirstName}, volte no domingo. {ServiceTimes}."),
                _ => new VisitorWelcomeDefaultText(string.Empty, "Ola {FirstName}, como foi a visita? Fale com {StaffName}.")
            };
        }

        if (language == "ko")
        {
            // Hangul is in neither GSM-7 table, so SmsSegmentCounter counts these bodies as UCS-2
            // against the 70-unit limit.
            return step switch
            {
                1 => new VisitorWelcomeDefaultText(string.Empty, "{FirstName}님, 환영합니다. 예배: {ServiceTimes}"),
                2 => new VisitorWelcomeDefaultText(string.Empty, "{FirstName}님, 모임과 사역을 안내합니다. {StaffName}"),
                3 => new VisitorWelcomeDefaultText(string.Empty, "{FirstName}님, 다시 오시면 좋겠습니다. {ServiceTimes}"),
                _ => new VisitorWelcomeDefaultText(string.Empty, "{FirstName}님, 방문은 어떠셨나요? {StaffName}")
            };
        }

        // Like the email English block, this serves "en" and therefore every culture LanguageCode
        // does not list.
        return step switch
        {
            1 => new VisitorWelcomeDefaultText(string.Empty, "Hi {FirstName}, welcome. Sunday services: {ServiceTimes}. {WebsiteUrl}"),
            2 => new VisitorWelcomeDefaultText(string.Empty, "Hi {FirstName}, ask about groups and ministries. {StaffName} can help."),
            3 => new VisitorWelcomeDefaultText(string.Empty, "Hi {FirstName}, please come again Sunday. {ServiceTimes}."),
            _ => new VisitorWelcomeDefaultText(string.Empty, "Hi {FirstName}, how was your visit? {StaffName} would like to hear.")
        };
    }
}
