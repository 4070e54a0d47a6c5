/*
 * Supplies the built-in newsletter templates for three kinds of letter (monthly, weekly and
 * special) in four languages. Get first normalises the language code, then picks a builder by key,
 * and finally stamps Key, IsCustom and Version on the result. An unknown or null key yields the
 * monthly letter. Every call builds new objects through Template and Section, so a caller can edit
 * the returned template without changing later results. Placeholders such as {ChurchName},
 * {FirstName}, {StaffName} and {ServiceTimes} are left as they are here, to be filled in when the
 * email is rendered.
 */
namespace PrineZo;

/// <summary>
/// The built-in copy of the three letters, in English, Spanish, Portuguese and Korean.
/// </summary>
public static class NewsletterCopy
{
	public static NewsletterTemplate Get(string? templateKey, string? languageCode)
	{
		var key = templateKey ?? string.Empty;
		var language = Normalize(languageCode);
		// Keys are matched exactly and case-sensitively, so "Weekly" or " weekly" gets the monthly
		// copy.
		var template = key switch
		{
			"weekly" => Weekly(language),
			"special" => Special(language),
			_ => Monthly(language)
		};
		// Uses the same test as the switch, so the stored key always names the letter that was
		// actually built; for example, "annual" gets Key "monthly".
		template.Key = key is "weekly" or "special" ? key : "monthly";
		// Built-in copy always carries IsCustom false and Version 0, since none of the builders
		// set these fields.
		template.IsCustom = false;
		template.Version = 0;
		return template;
	}

	/// <summary>
	/// Builds a whole template just to read its name, so it follows the same key and language
	/// fallbacks as Get and costs as much.
	/// </summary>
	public static string DisplayName(string? templateKey, string? languageCode) => Get(templateKey, languageCode).DisplayName;

	// English is the fallback for every other code.
	private static string Normalize(string? input)
	{
		// Trimming and lowering make " ES" and "Es" both match. Any code starting with pt, such as
		// "pt-br", becomes "pt", but regional forms like "es-mx" or "ko-kr" are not shortened and
		// fall back to English.
		var code = (input ?? string.Empty).Trim().ToLowerInvariant();
		if (code.StartsWith("pt", StringComparison.Ordinal)) code = "pt";
		return code is "es" or "pt" or "ko" ? code : "en";
	}

	/// <summary>
	/// Section ids and kinds are the same in every language; only headings and bodies change. Kind
	/// decides what NewsletterHtml adds after the body and any image: "events" adds the event list,
	/// "prayers" adds the prayer list, and "text" or "spotlight" add nothing more.
	/// </summary>
	private static NewsletterTemplate Monthly(string language) => language switch
	{
		"es" => Template("Boletín mensual", "Boletín mensual de {ChurchName}",
			Section("announcements", "text", "Anuncios", "Hola, {FirstName}.\n\nEsto es lo que pasa en {ChurchName}."),
			Section("events", "events", "Próximos eventos", "Acompáñenos. Horarios de culto: {ServiceTimes}."),
			Section("prayers", "prayers", "Peticiones de oración", "Oremos juntos. Estas peticiones fueron aprobadas para compartirlas con la iglesia."),
			Section("pastor", "text", "Nota del pastor", "{StaffName} escribe: gracias por ser parte de {ChurchName}."),
			Section("spotlight", "spotlight", "Ministerio destacado", "Este mes destacamos un ministerio. Agregue una foto y una nota breve.")),
		"pt" => Template("Boletim mensal", "Boletim mensal de {ChurchName}",
			Section("announcements", "text", "Avisos", "Olá, {FirstName}.\n\nIsto é o que acontece em {ChurchName}."),
			Section("events", "events", "Próximos eventos", "Venha conosco. Horários de culto: {ServiceTimes}."),
			Section("prayers", "prayers", "Pedidos de oração", "Oremos juntos. Estes pedidos foram aprovados para a igreja compartilhar."),
			Section("pastor", "text", "Nota do pastor", "{StaffName} escreve: obrigado por fazer parte de {ChurchName}."),
			Section("spotlight", "spotlight", "Ministério em destaque", "Neste mês destacamos um ministério. Acrescente uma foto e uma nota curta.")),
		"ko" => Template("월간 소식지", "{ChurchName} 월간 소식지",
			Section("announcements", "text", "알림", "안녕하세요, {FirstName} 님.\n\n{ChurchName}의 소식을 전합니다."),
			Section("events", "events", "다가오는 일정", "함께해 주세요. 예배 시간: {ServiceTimes}."),
			Section("prayers", "prayers", "기도 제목", "함께 기도해 주세요. 이 제목은 교회가 나누도록 승인된 것입니다."),
			Section("pastor", "text", "목회자 편지", "{StaffName}의 글: {ChurchName}의 일원이 되어 주셔서 감사합니다."),
			Section("spotlight", "spotlight", "사역 소개", "이번 달에는 한 사역을 소개합니다. 사진과 짧은 글을 넣으세요.")),
		_ => Template("Monthly newsletter", "{ChurchName} monthly newsletter",
			Section("announcements", "text", "Announcements", "Hello {FirstName},\n\nHere is what is happening at {ChurchName}."),
			Section("events", "events", "Upcoming Events", "Join us for these gatherings. Service times: {ServiceTimes}."),
			Section("prayers", "prayers", "Prayer Requests", "Please pray with us. These requests were approved for the church to share."),
			Section("pastor", "text", "Pastor's note", "{StaffName} writes: thank you for being part of {ChurchName}."),
			Section("spotlight", "spotlight", "Ministry spotlight", "This month we are highlighting one ministry. Add a picture and a short note."))
	};

	/// <summary>
	/// The weekly letter has three sections with its own ids ("week", "coming", "pray"), so images
	/// keyed to monthly ids are not found for it.
	/// </summary>
	private static NewsletterTemplate Weekly(string language) => language switch
	{
		"es" => Template("Actualización semanal", "Esta semana en {ChurchName}",
			Section("week", "text", "Esta semana", "Hola, {FirstName}.\n\nUna nota breve de {ChurchName}."),
			Section("coming", "events", "Lo que viene", "Esto es lo que hay en el calendario."),
			Section("pray", "prayers", "Oremos", "Estas peticiones fueron aprobadas para compartirlas.")),
		"pt" => Template("Atualização semanal", "Esta semana em {ChurchName}",
			Section("week", "text", "Esta semana", "Olá, {FirstName}.\n\nUma nota curta de {ChurchName}."),
			Section("coming", "events", "O que vem", "Isto é o que está no calendário."),
			Section("pray", "prayers", "Oremos", "Estes pedidos foram aprovados para compartilhar.")),
		"ko" => Template("주간 소식", "이번 주 {ChurchName}",
			Section("week", "text", "이번 주", "안녕하세요, {FirstName} 님.\n\n{ChurchName}의 짧은 소식입니다."),
			Section("coming", "events", "다가오는 일정", "달력에 있는 일정입니다."),
			Section("pray", "prayers", "기도해 주세요", "이 제목은 나누도록 승인된 것입니다.")),
		_ => Template("Weekly update", "This week at {ChurchName}",
			Section("week", "text", "This week", "Hello {FirstName},\n\nA short note from {ChurchName}."),
			Section("coming", "events", "Coming up", "Here is what is on the calendar."),
			Section("pray", "prayers", "Please pray", "These requests were approved for sharing."))
	};

	/// <summary>
	/// Puts the "spotlight" invitation first so its picture leads the letter, with the events list
	/// last under "other-dates".
	/// </summary>
	private static NewsletterTemplate Special(string language) => language switch
	{
		"es" => Template("Anuncio de evento especial", "Está invitado — {ChurchName}",
			Section("invite", "spotlight", "Está invitado", "Hola, {FirstName}.\n\n{ChurchName} tiene un evento especial. Agregue la fecha, el lugar y una foto."),
			Section("details", "text", "Detalles", "Diga qué traer, para quién es y cómo responder."),
			Section("other-dates", "events", "Otras fechas", "Más fechas del calendario de la iglesia.")),
		"pt" => Template("Anúncio de evento especial", "Você está convidado — {ChurchName}",
			Section("invite", "spotlight", "Você está convidado", "Olá, {FirstName}.\n\n{ChurchName} tem um evento especial. Acrescente a data, o lugar e uma foto."),
			Section("details", "text", "Detalhes", "Diga o que trazer, para quem é e como responder."),
			Section("other-dates", "events", "Outras datas", "Mais datas do calendário da igreja.")),
		"ko" => Template("특별 행사 안내", "초대합니다 — {ChurchName}",
			Section("invite", "spotlight", "초대합니다", "안녕하세요, {FirstName} 님.\n\n{ChurchName}의 특별 행사가 있습니다. 날짜, 장소, 사진을 넣으세요."),
			Section("details", "text", "안내", "무엇을 가져올지, 누구를 위한 자리인지, 어떻게 답할지 적으세요."),
			Section("other-dates", "events", "다른 날짜", "교회 달력의 다른 날짜입니다.")),
		_ => Template("Special event announcement", "You are invited — {ChurchName}",
			Section("invite", "spotlight", "You are invited", "Hello {FirstName},\n\n{ChurchName} has a special event. Add the date, the place, and a picture."),
			Section("details", "text", "Details", "Tell people what to bring, who it is for, and how to reply."),
			Section("other-dates", "events", "Other dates", "More dates from the church calendar."))
	};

	/// <summary>
	/// params lets each builder list its sections inline; they are copied into a new List that
	/// belongs to the template.
	/// </summary>
	private static NewsletterTemplate Template(string displayName, string subject, params NewsletterSection[] sections) => new()
	{
		DisplayName = displayName,
		Subject = subject,
		Sections = new List<NewsletterSection>(sections)
	};

	/// <summary>
	/// ImageFile starts empty. NewsletterHtml finds picture bytes by section Id, not through this
	/// field.
	/// </summary>
	private static NewsletterSection Section(string id, string kind, string heading, string body) => new()
	{
		Id = id,
		Kind = kind,
		Heading = heading,
		Body = body,
		ImageFile = string.Empty
	};
}
