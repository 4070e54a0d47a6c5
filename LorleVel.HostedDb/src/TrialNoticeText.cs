/*
 * Builds the subject and body text for hosted trial emails in one of four languages. Every phrase
 * goes through Pick, which reads the current UI culture at the moment of the call, so the calling
 * thread's culture decides the language. Dates are always written with the invariant culture, so
 * month names stay English even inside Portuguese, Spanish or Korean text. The day-38 warning is
 * put together from fixed paragraphs and the caller's links. The deletion warning and backup link
 * are added only when the notice carries both a deletion date and a download link.
 */
using System;
using System.Globalization;

namespace LorleVel.HostedDb;

/// <summary>
/// Every wording for the hosted trial notices and emails. Language uses the
/// same rule as the desktop: Portuguese for pt, Spanish for es, Korean for
/// ko, English for every other system language.
/// </summary>
public static class TrialNoticeText
{
    /// <summary>Subject for a trial notice.</summary>
    public static string Subject(TrialNoticeKind kind)
    {
        // Any kind other than Reminder, which today means ExportReady, gets the read-only subject.
        return kind == TrialNoticeKind.Reminder
            ? Pick(
                "Lembrete do banco de dados hospedado do LorleVel™",
                "Recordatorio de la base de datos alojada de LorleVel™",
                "LorleVel™ 호스팅 데이터베이스 알림",
                "LorleVel™ hosted database reminder")
            : Pick(
                "O banco de dados hospedado do LorleVel™ é somente leitura",
                "La base de datos alojada de LorleVel™ es de solo lectura",
                "LorleVel™ 호스팅 데이터베이스가 읽기 전용입니다",
                "LorleVel™ hosted database is read-only");
    }

    /// <summary>Body for a trial notice, with the download link.</summary>
    public static string Body(TrialNoticeKind kind, string downloadUrl)
    {
        // Both leads repeat the day 45, 52 and 60 schedule as fixed text, so changing that
        // schedule means editing these strings too.
        var lead = kind == TrialNoticeKind.Reminder
            ? Pick(
                "Este é um lembrete. Seu banco de dados hospedado continua somente leitura. Baixe seus dados antes do dia 60, quando o banco de dados é apagado.",
                "Este es un recordatorio. Su base de datos alojada sigue en solo lectura. Descargue sus datos antes del día 60, cuando se elimina la base de datos.",
                "알림입니다. 호스팅 데이터베이스는 아직 읽기 전용입니다. 데이터베이스가 삭제되는 60일째 전에 데이터를 다운로드하십시오.",
                "This is a reminder. Your hosted database is still read-only. Download your data before day 60, when the database is deleted.")
            : Pick(
                "O teste hospedado de 45 dias terminou e o banco de dados é somente leitura. Baixe seus dados com o link abaixo. Um lembrete chega no dia 52. O banco de dados é apagado no dia 60 se você não comprar.",
                "La prueba alojada de 45 días terminó y la base de datos es de solo lectura. Descargue sus datos con el enlace de abajo. Un recordatorio llega el día 52. La base de datos se elimina el día 60 si no compra.",
                "45일 호스팅 체험이 끝났고 데이터베이스는 읽기 전용입니다. 아래 링크로 데이터를 다운로드하십시오. 52일째에 알림이 갑니다. 구매하지 않으면 60일째에 데이터베이스가 삭제됩니다.",
                "The 45-day hosted trial has ended and the database is read-only. Download your data with the link below. A reminder follows on day 52. The database is deleted on day 60 if you do not buy.");

        var note = Pick(
            "Este e-mail não inclui o arquivo. O link expira.",
            "Este correo no incluye el archivo. El enlace vence.",
            "이 이메일에는 파일이 들어 있지 않습니다. 링크는 만료됩니다.",
            "This email does not include the file. The link expires.");
        // The layout is lead, blank line, link, blank line, note. The link is not trimmed here,
        // and a null link concatenates as an empty string, which leaves an empty line between the
        // paragraphs.
        return lead + "\n\n" + downloadUrl + "\n\n" + note;
    }

    /// <summary>Subject for the day-38 warning. A count then a date.</summary>
    public static string EndingSubject(TrialEndingNotice notice)
    {
        // A null notice throws ArgumentNullException before any text is built.
        ArgumentNullException.ThrowIfNull(notice);
        // The subject uses the short date form, with no ISO suffix, so the subject line stays
        // brief.
        var date = EndDateLong(notice.TrialEndsAtUtc);
        var days = notice.DaysBefore;
        // Only the Portuguese, Spanish and English wordings have a singular form for one day.
        // Korean has no plural, so it takes the count as it is. The count is printed unchecked, so
        // a value of 0 reads as "0 days".
        return Pick(
            days == 1
                ? "O teste hospedado do LorleVel™ termina em 1 dia, em " + date
                : "O teste hospedado do LorleVel™ termina em " + days + " dias, em " + date,
            days == 1
                ? "La prueba alojada de LorleVel™ termina en 1 día, el " + date
                : "La prueba alojada de LorleVel™ termina en " + days + " días, el " + date,
            "LorleVel™ 호스팅 체험이 " + days + "일 후인 " + date + "에 끝납니다",
            days == 1
                ? "LorleVel™ hosted trial ends in 1 day on " + date
                : "LorleVel™ hosted trial ends in " + days + " days on " + date);
    }

    /// <summary>Body for the warning, with the buying and hosting links.</summary>
    public static string EndingBody(TrialEndingNotice notice)
    {
        // A null notice throws here too, before any culture lookup happens.
        ArgumentNullException.ThrowIfNull(notice);
        // The body uses the long form with the ISO date, for example "16 May 2026 (2026-05-16
        // UTC)".
        var date = EndDateText(notice.TrialEndsAtUtc);
        // A missing link becomes an empty string, so its label line still appears with nothing
        // after the colon.
        var buyLicense = notice.LicenseUrl ?? string.Empty;
        var buySupport = notice.SupportUrl ?? string.Empty;
        var startHosting = notice.HostingUrl ?? string.Empty;
        var readOnly = Pick(
            "Nessa data, o dia 45, o banco de dados fica somente leitura. Um link seguro de download é enviado por e-mail. O banco de dados nunca é um anexo. Um lembrete sai no dia 52. O banco de dados é apagado no dia 60.",
            "En esa fecha, el día 45, la base de datos pasa a solo lectura. Se envía por correo un enlace seguro de descarga. La base de datos nunca es un archivo adjunto. Un recordatorio sale el día 52. La base de datos se elimina el día 60.",
            "그 날짜, 45일째에 데이터베이스는 읽기 전용이 됩니다. 보안 다운로드 링크가 이메일로 갑니다. 데이터베이스는 첨부 파일로 보내지 않습니다. 52일째에 알림이 갑니다. 60일째에 데이터베이스가 삭제됩니다.",
            "On that date, day 45, the database goes read-only. A secure download link is emailed. The database is never an attachment. A reminder goes out on day 52. The database is deleted on day 60.");
        var choose = Pick(
            "Para manter o acesso completo, compre a licença, compre um nível de suporte ou comece a Hospedagem:",
            "Para mantener el acceso completo, compre la licencia, compre un nivel de soporte o empiece Hosting:",
            "전체 권한을 유지하려면 라이선스를 구입하거나, 지원 등급을 구입하거나, Hosting을 시작하십시오:",
            "To keep full access, buy the license, buy a support tier, or start Hosting:");
        var links = Pick(
            "Comprar a licença: " + buyLicense + "\nComprar um nível de suporte: " + buySupport + "\nComeçar a Hospedagem: " + startHosting,
            "Comprar la licencia: " + buyLicense + "\nComprar un nivel de soporte: " + buySupport + "\nEmpezar Hosting: " + startHosting,
            "라이선스 구입: " + buyLicense + "\n지원 등급 구입: " + buySupport + "\nHosting 시작: " + startHosting,
            "Buy the license: " + buyLicense + "\nBuy a support tier: " + buySupport + "\nStart Hosting: " + startHosting);
        // The base body is the end date, then the read-only schedule, the choice sentence and the
        // three link lines, separated by blank lines.
        var body = Pick(
                "O teste hospedado do LorleVel™ termina em " + date + ".",
                "La prueba alojada de LorleVel™ termina el " + date + ".",
                "LorleVel™ 호스팅 체험은 " + date + "에 끝납니다.",
                "Your LorleVel™ hosted trial ends on " + date + ".")
            + "\n\n" + readOnly + "\n\n" + choose + "\n\n" + links;

        // The backup paragraph needs both a deletion date and a link. A link made only of
        // whitespace counts as missing, so the plain body is returned.
        if (!notice.DeletesAtUtc.HasValue || string.IsNullOrWhiteSpace(notice.DownloadUrl))
        {
            return body;
        }

        // The deletion date gets the same long-plus-ISO format as the end date.
        var purge = EndDateText(notice.DeletesAtUtc.Value);
        var backupLine = Pick(
            "O banco de dados hospedado será apagado em " + purge + ", 60 dias depois do início do teste. Todos os seus dados serão perdidos para sempre. Baixe uma cópia com este link seguro. Este e-mail não anexa o arquivo. O link expira.",
            "La base de datos alojada se eliminará el " + purge + ", 60 días después del inicio de la prueba. Todos sus datos se perderán de forma permanente. Descargue una copia con este enlace seguro. Este correo no adjunta el archivo. El enlace vence.",
            "호스팅 데이터베이스는 체험 시작 60일 후인 " + purge + "에 삭제됩니다. 모든 데이터가 영구적으로 사라집니다. 이 보안 링크로 백업을 다운로드하십시오. 이 이메일은 파일을 첨부하지 않습니다. 링크는 만료됩니다.",
            "Your hosted database will be deleted on " + purge + ", 60 days after the trial started. All of your data will be permanently lost. Download a backup with this secure link. This email does not attach the file. The link expires.");
        // The deletion warning and the trimmed link go ahead of the base body, so the loss of data
        // is the first thing the reader sees.
        return backupLine + "\n\n" + notice.DownloadUrl.Trim() + "\n\n" + body;
    }

    /// <summary>The ending date with the month spelled out.</summary>
    public static string EndDateLong(DateTime trialEndsAtUtc)
    {
        // The format "dd MMMM yyyy" gives, for example, "06 May 2026", keeping the leading zero on
        // the day.
        return AsUtc(trialEndsAtUtc).ToString("dd MMMM yyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>The date for the end-of-trial notice: 16 May 2026 (2026-05-16 UTC).</summary>
    public static string EndDateText(DateTime trialEndsAtUtc)
    {
        // The date is converted once, so both halves of the text describe the same UTC day.
        var day = AsUtc(trialEndsAtUtc);
        return day.ToString("dd MMMM yyyy", CultureInfo.InvariantCulture)
            + " (" + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " UTC)";
    }

    private static DateTime AsUtc(DateTime value)
    {
        // An Unspecified value is taken as already UTC and is not shifted. A Local value is
        // converted, which can move the calendar day. For example, 23:30 local at UTC-3 becomes
        // 02:30 UTC the next day, so the next date is printed.
        return value.Kind == DateTimeKind.Unspecified
            ? DateTime.SpecifyKind(value, DateTimeKind.Utc)
            : value.ToUniversalTime();
    }

    private static string Pick(string portuguese, string spanish, string korean, string english)
    {
        // The two-letter name drops the region, so pt-BR and pt-PT both give "pt". The invariant
        // culture gives "iv", which falls through to English.
        var language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        if (language.Equals("pt", StringComparison.OrdinalIgnoreCase))
        {
            return portuguese;
        }

        if (language.Equals("es", StringComparison.OrdinalIgnoreCase))
        {
            return spanish;
        }

        if (language.Equals("ko", StringComparison.OrdinalIgnoreCase))
        {
            return korean;
        }

        // Any language other than pt, es or ko, including an unrecognised one, ends here with
        // English.
        return english;
    }
}
