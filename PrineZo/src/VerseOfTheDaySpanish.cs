/*
 * Supplies a Spanish verse text and Spanish citation for a given English verse reference by
 * looking it up in a fixed, in-memory table built once when the class is first used. The table
 * maps each English reference string to a VerseOfTheDay.Entry whose first constructor argument is
 * the Spanish verse text and whose second is the Spanish citation, such as "Salmos 23:1" for the
 * key "Psalm 23:1". TryGet is the only way to read an entry, and Count reports how many distinct
 * keys the table holds. Nothing here adds, removes or replaces entries after initialization, so
 * every call sees the same data.
 */
using System;
using System.Collections.Generic;
using PrineZo;

namespace PrineZo;

/// <summary>
/// Spanish translation of the Verse of the Day rotation, keyed by the same English
/// reference strings the rotation uses. Each entry holds the Spanish text and how that
/// passage is cited in Spanish.
/// </summary>
public static class VerseOfTheDaySpanish
{
    /// <summary>
    /// Spanish line for an English rotation reference. Returns false when the reference is not
    /// in the rotation, so callers can fall back to the English text.
    /// </summary>
    public static bool TryGet(string englishReference, out VerseOfTheDay.Entry entry)
    {
        // The lookup is a single dictionary probe, so it returns in constant time however many
        // verses the table holds. Matching is ordinal: the key must match character for character,
        // including case and spacing. For example, "Psalm 23:1" finds the entry whose text is
        // "Jehová es mi pastor; nada me faltará." and whose citation is "Salmos 23:1". By
        // contrast, "Psalms 23:1", "psalm 23:1" and "Psalm 23:1 " all return false. On a miss,
        // entry is set to the default value of VerseOfTheDay.Entry, so callers should read it only
        // after a true result. A null englishReference is passed straight to
        // Dictionary.TryGetValue, which throws ArgumentNullException instead of returning false.
        return ByEnglishReference.TryGetValue(englishReference, out entry);
    }

    /// <summary>
    /// The property reads the dictionary's Count on every access, so it always reflects the table
    /// as built. That value counts distinct keys, not initializer lines: if two lines used the same
    /// key, only one entry would remain and Count would be one lower than the number of lines.
    /// </summary>
    public static int Count => ByEnglishReference.Count;

    /// <summary>
    /// StringComparer.Ordinal makes lookups exact and independent of the current culture, so the
    /// English keys have to be written exactly as callers spell them. That is why keys use the
    /// singular "Psalm" while the Spanish citations say "Salmos". Each entry is set with the
    /// indexer form ["key"] = value rather than Add, so a repeated key silently replaces the
    /// earlier value instead of throwing during type initialization. Lookups do not depend on the
    /// order of the lines below, since retrieval goes only through the key. The field is
    /// initialized once, before first use of the class, even though it appears after the members
    /// that read it.
    /// </summary>
    private static readonly Dictionary<string, VerseOfTheDay.Entry> ByEnglishReference =
        new(StringComparer.Ordinal)
        {
            ["John 3:16"] = new(
                "Porque de tal manera amó Dios al mundo, que ha dado á su Hijo unigénito, para que todo aquel que en él cree, no se pierda, mas tenga vida eterna.",
                "Juan 3:16"),

            ["Psalm 23:1"] = new(
                "Jehová es mi pastor; nada me faltará.",
                "Salmos 23:1"),

            ["Philippians 4:13"] = new(
                "Todo lo puedo en Cristo que me fortalece.",
                "Filipenses 4:13"),

            ["Proverbs 3:5"] = new(
                "Fíate de Jehová de todo tu corazón, y no estribes en tu prudencia.",
                "Proverbios 3:5"),

            ["Proverbs 3:6"] = new(
                "Reconócelo en todos tus caminos, y él enderezará tus veredas.",
                "Proverbios 3:6"),

            ["Jeremiah 29:11"] = new(
                "Porque yo sé los pensamientos que tengo acerca de vosotros, dice Jehová, pensamientos de paz, y no de mal, para daros el fin que esperáis.",
                "Jeremías 29:11"),

            ["Romans 8:28"] = new(
                "Y sabemos que á los que á Dios aman, todas las cosas les ayudan á bien, es á saber, á los que conforme al propósito son llamados.",
                "Romanos 8:28"),

            ["Joshua 1:9"] = new(
                "Mira que te mando que te esfuerces y seas valiente: no temas ni desmayes, porque Jehová tu Dios será contigo en donde quiera que fueres.",
                "Josué 1:9"),

            ["Isaiah 40:31"] = new(
                "Mas los que esperan á Jehová tendrán nuevas fuerzas; levantarán las alas como águilas; correrán, y no se cansarán; caminarán, y no se fatigarán.",
                "Isaías 40:31"),

            ["Matthew 11:28"] = new(
                "Venid á mí todos los que estáis trabajados y cargados, que yo os haré descansar.",
                "Mateo 11:28"),

            ["Psalm 46:10"] = new(
                "Estad quietos, y conoced que yo soy Dios: ensalzado he de ser entre las gentes, ensalzado seré en la tierra.",
                "Salmos 46:10"),

            ["Psalm 46:1"] = new(
                "Dios es nuestro amparo y fortaleza, nuestro pronto auxilio en las tribulaciones.",
                "Salmos 46:1"),

            ["Psalm 119:105"] = new(
                "Lámpara es á mis pies tu palabra, y lumbrera á mi camino.",
                "Salmos 119:105"),

            ["Psalm 119:11"] = new(
                "En mi corazón he guardado tus dichos, para no pecar contra ti.",
                "Salmos 119:11"),

            ["Romans 3:23"] = new(
                "Por cuanto todos pecaron, y están destituídos de la gloria de Dios;",
                "Romanos 3:23"),

            ["Romans 6:23"] = new(
                "Porque la paga del pecado es muerte: mas la dádiva de Dios es vida eterna en Cristo Jesús Señor nuestro.",
                "Romanos 6:23"),

            ["Ephesians 2:8"] = new(
                "Porque por gracia sois salvos por la fe; y esto no de vosotros, pues es don de Dios:",
                "Efesios 2:8"),

            ["Ephesians 2:9"] = new(
                "No por obras, para que nadie se gloríe.",
                "Efesios 2:9"),

            ["Ephesians 2:10"] = new(
                "Porque somos hechura suya, criados en Cristo Jesús para buenas obras, las cuales Dios preparó para que anduviésemos en ellas.",
                "Efesios 2:10"),

            ["John 14:6"] = new(
                "Jesús le dice: Yo soy el camino, y la verdad, y la vida: nadie viene al Padre, sino por mí.",
                "Juan 14:6"),

            ["John 14:1"] = new(
                "No se turbe vuestro corazón: creéis en Dios, creed también en mí.",
                "Juan 14:1"),

            ["John 14:27"] = new(
                "La paz os dejo, mi paz os doy: no como el mundo la da, yo os la doy. No se turbe vuestro corazón, ni tenga miedo.",
                "Juan 14:27"),

            ["Matthew 6:33"] = new(
                "Mas buscad primeramente el reino de Dios y su justicia, y todas estas cosas os serán añadidas.",
                "Mateo 6:33"),

            ["Psalm 37:4"] = new(
                "Pon asimismo tu delicia en Jehová, y él te dará las peticiones de tu corazón.",
                "Salmos 37:4"),

            ["Psalm 37:5"] = new(
                "Encomienda á Jehová tu camino, y espera en él; y él hará.",
                "Salmos 37:5"),

            ["2 Timothy 1:7"] = new(
                "Porque no nos ha dado Dios el espíritu de temor, sino el de fortaleza, y de amor, y de templanza.",
                "2 Timoteo 1:7"),

            ["Psalm 34:8"] = new(
                "Gustad, y ved que es bueno Jehová: dichoso el hombre que confiará en él.",
                "Salmos 34:8"),

            ["Psalm 34:4"] = new(
                "Busqué á Jehová, y él me oyó, y libróme de todos mis temores.",
                "Salmos 34:4"),

            ["John 11:25"] = new(
                "Dícele Jesús: Yo soy la resurrección y la vida: el que cree en mí, aunque esté muerto, vivirá.",
                "Juan 11:25"),

            ["Matthew 5:16"] = new(
                "Así alumbre vuestra luz delante de los hombres, para que vean vuestras obras buenas, y glorifiquen á vuestro Padre que está en los cielos.",
                "Mateo 5:16"),

            ["Matthew 5:14"] = new(
                "Vosotros sois la luz del mundo: una ciudad asentada sobre un monte no se puede esconder.",
                "Mateo 5:14"),

            ["1 John 4:19"] = new(
                "Nosotros le amamos á él, porque él nos amó primero.",
                "1 Juan 4:19"),

            ["1 John 4:8"] = new(
                "El que no ama, no conoce á Dios; porque Dios es amor.",
                "1 Juan 4:8"),

            ["John 1:1"] = new(
                "En el principio era el Verbo, y el Verbo era con Dios, y el Verbo era Dios.",
                "Juan 1:1"),

            ["John 1:14"] = new(
                "Y aquel Verbo fué hecho carne, y habitó entre nosotros (y vimos su gloria, gloria como del unigénito del Padre), lleno de gracia y de verdad.",
                "Juan 1:14"),

            ["Genesis 1:1"] = new(
                "En el principio crió Dios los cielos y la tierra.",
                "Génesis 1:1"),

            ["Psalm 118:24"] = new(
                "Este es el día que hizo Jehová: nos gozaremos y alegraremos en él.",
                "Salmos 118:24"),

            ["Psalm 121:1"] = new(
                "Alzaré mis ojos á los montes, de donde vendrá mi socorro.",
                "Salmos 121:1"),

            ["Psalm 121:2"] = new(
                "Mi socorro viene de Jehová, que hizo los cielos y la tierra.",
                "Salmos 121:2"),

            ["Isaiah 26:3"] = new(
                "Tú le guardarás en completa paz, cuyo pensamiento en ti persevera; porque en ti se ha confiado.",
                "Isaías 26:3"),

            ["Isaiah 26:4"] = new(
                "Confiad en Jehová perpetuamente: porque en el Señor Jehová está la fortaleza de los siglos.",
                "Isaías 26:4"),

            ["Isaiah 53:5"] = new(
                "Mas él herido fué por nuestras rebeliones, molido por nuestros pecados: el castigo de nuestra paz sobre él; y por su llaga fuimos nosotros curados.",
                "Isaías 53:5"),

            ["Isaiah 53:6"] = new(
                "Todos nosotros nos descarriamos como ovejas, cada cual se apartó por su camino: mas Jehová cargó en él el pecado de todos nosotros.",
                "Isaías 53:6"),

            ["Matthew 28:19"] = new(
                "Por tanto, id, y doctrinad á todos los Gentiles, bautizándolos en el nombre del Padre, y del Hijo, y del Espíritu Santo:",
                "Mateo 28:19"),

            ["Matthew 28:20"] = new(
                "Enseñándoles que guarden todas las cosas que os he mandado: y he aquí, yo estoy con vosotros todos los días, hasta el fin del mundo. Amén.",
                "Mateo 28:20"),

            ["Acts 1:8"] = new(
                "Mas recibiréis la virtud del Espíritu Santo que vendrá sobre vosotros; y me sereís testigos en Jerusalem, y en toda Judea, y Samaria, y hasta lo último de la tierra.",
                "Hechos 1:8"),

            ["Romans 12:12"] = new(
                "Gozosos en la esperanza; sufridos en la tribulación; constantes en la oración;",
                "Romanos 12:12"),

            ["Romans 12:2"] = new(
                "Y no os conforméis á este siglo; mas reformaos por la renovación de vuestro entendimiento, para que experimentéis cuál sea la buena voluntad de Dios, agradable y perfecta.",
                "Romanos 12:2"),

            ["Hebrews 11:1"] = new(
                "Es pues la fe la sustancia de las cosas que se esperan, la demostración de las cosas que no se ven.",
                "Hebreos 11:1"),

            ["Hebrews 11:6"] = new(
                "Empero sin fe es imposible agradar á Dios; porque es menester que el que á Dios se allega, crea que le hay, y que es galardonador de los que le buscan.",
                "Hebreos 11:6"),

            ["Hebrews 13:8"] = new(
                "Jesucristo es el mismo ayer, y hoy, y por los siglos.",
                "Hebreos 13:8"),

            ["Hebrews 13:5"] = new(
                "Sean las costumbres vuestras sin avaricia; contentos de lo presente; porque él dijo: No te desampararé, ni te dejaré.",
                "Hebreos 13:5"),

            ["James 1:5"] = new(
                "Y si alguno de vosotros tiene falta de sabiduría, demándela á Dios, el cual da á todos abundantemente, y no zahiere; y le será dada.",
                "Santiago 1:5"),

            ["James 4:8"] = new(
                "Allegaos á Dios, y él se allegará á vosotros. Pecadores, limpiad las manos; y vosotros de doblado ánimo, purificad los corazones.",
                "Santiago 4:8"),

            ["1 Peter 5:7"] = new(
                "Echando toda vuestra solicitud en él, porque él tiene cuidado de vosotros.",
                "1 Pedro 5:7"),

            ["Micah 6:8"] = new(
                "Oh hombre, él te ha declarado qué sea lo bueno, y qué pida de ti Jehová: solamente hacer juicio, y amar misericordia, y humillarte para andar con tu Dios.",
                "Miqueas 6:8"),

            ["Numbers 6:24"] = new(
                "Jehová te bendiga, y te guarde:",
                "Números 6:24"),

            ["Numbers 6:25"] = new(
                "Haga resplandecer Jehová su rostro sobre ti, y haya de ti misericordia:",
                "Números 6:25"),

            ["Numbers 6:26"] = new(
                "Jehová alce á ti su rostro, y ponga en ti paz.",
                "Números 6:26"),

            ["Psalm 19:14"] = new(
                "Sean gratos los dichos de mi boca y la meditación de mi corazón delante de ti, oh Jehová, roca mía, y redentor mío.",
                "Salmos 19:14"),

            ["Psalm 19:1"] = new(
                "Los cielos cuentan la gloria de Dios, y la expansión denuncia la obra de sus manos.",
                "Salmos 19:1"),

            ["Psalm 27:1"] = new(
                "Jehová es mi luz y mi salvación: ¿de quién temeré? Jehová es la fortaleza de mi vida: ¿de quién he de atemorizarme?",
                "Salmos 27:1"),

            ["Psalm 27:14"] = new(
                "Aguarda á Jehová; esfuérzate, y aliéntese tu corazón: sí, espera á Jehová.",
                "Salmos 27:14"),

            ["Psalm 51:10"] = new(
                "Crea en mí, oh Dios, un corazón limpio; y renueva un espíritu recto dentro de mí.",
                "Salmos 51:10"),

            ["Psalm 56:3"] = new(
                "En el día que temo, yo en ti confío.",
                "Salmos 56:3"),

            ["Psalm 55:22"] = new(
                "Echa sobre Jehová tu carga, y él te sustentará; no dejará para siempre caído al justo.",
                "Salmos 55:22"),

            ["Psalm 139:14"] = new(
                "Te alabaré; porque formidables, maravillosas son tus obras: estoy maravillado, y mi alma lo conoce mucho.",
                "Salmos 139:14"),

            ["Psalm 107:1"] = new(
                "Alabad á Jehová, porque es bueno; porque para siempre es su misericordia.",
                "Salmos 107:1"),

            ["Psalm 118:6"] = new(
                "Jehová está por mí: no temeré lo que me pueda hacer el hombre.",
                "Salmos 118:6"),

            ["Psalm 127:1"] = new(
                "Si Jehová no edificare la casa, en vano trabajan los que la edifican: si Jehová no guardare la ciudad, en vano vela la guarda.",
                "Salmos 127:1"),

            ["Psalm 133:1"] = new(
                "¡Mirad cuán bueno y cuán delicioso es habitar los hermanos igualmente en uno!",
                "Salmos 133:1"),

            ["Psalm 145:9"] = new(
                "Bueno es Jehová para con todos; y sus misericordias sobre todas sus obras.",
                "Salmos 145:9"),

            ["Psalm 150:6"] = new(
                "Todo lo que respira alabe á JAH. Aleluya.",
                "Salmos 150:6"),

            ["Proverbs 16:3"] = new(
                "Encomienda á Jehová tus obras, y tus pensamientos serán afirmados.",
                "Proverbios 16:3"),

            ["Proverbs 22:6"] = new(
                "Instruye al niño en su carrera: aun cuando fuere viejo no se apartará de ella.",
                "Proverbios 22:6"),

            ["Ecclesiastes 3:1"] = new(
                "Para todas las cosas hay sazón, y todo lo que se quiere debajo del cielo, tiene su tiempo:",
                "Eclesiastés 3:1"),

            ["Ecclesiastes 12:13"] = new(
                "El fin de todo el discurso oído es este: Teme á Dios, y guarda sus mandamientos; porque esto es el todo del hombre.",
                "Eclesiastés 12:13"),

            ["Isaiah 41:10"] = new(
                "No temas, que yo soy contigo; no desmayes, que yo soy tu Dios que te esfuerzo: siempre te ayudaré, siempre te sustentaré con la diestra de mi justicia.",
                "Isaías 41:10"),

            ["Nahum 1:7"] = new(
                "Bueno es Jehová para fortaleza en el día de la angustia; y conoce á los que en él confían.",
                "Nahúm 1:7"),

            ["Matthew 5:9"] = new(
                "Bienaventurados los pacificadores: porque ellos serán llamados hijos de Dios.",
                "Mateo 5:9"),

            ["Matthew 5:8"] = new(
                "Bienaventurados los de limpio corazón: porque ellos verán á Dios.",
                "Mateo 5:8"),

            ["Matthew 5:3"] = new(
                "Bienaventurados los pobres en espíritu: porque de ellos es el reino de los cielos.",
                "Mateo 5:3"),

            ["Matthew 5:4"] = new(
                "Bienaventurados los que lloran: porque ellos recibirán consolación.",
                "Mateo 5:4"),

            ["Matthew 7:7"] = new(
                "Pedid, y se os dará; buscad, y hallaréis; llamad, y se os abrirá.",
                "Mateo 7:7"),

            ["Matthew 19:26"] = new(
                "Y mirándo los Jesús, les dijo: Para con los hombres imposible es esto; mas para con Dios todo es posible.",
                "Mateo 19:26"),

            ["Luke 1:37"] = new(
                "Porque ninguna cosa es imposible para Dios.",
                "Lucas 1:37"),

            ["John 8:12"] = new(
                "Y hablóles Jesús otra vez, diciendo: Yo soy la luz del mundo: el que me sigue, no andará en tinieblas, mas tendrá la lumbre de la vida.",
                "Juan 8:12"),

            ["John 8:32"] = new(
                "Y conoceréis la verdad, y la verdad os libertará.",
                "Juan 8:32"),

            ["John 10:10"] = new(
                "El ladrón no viene sino para hurtar, y matar, y destruir: yo he venido para que tengan vida, y para que la tengan en abundancia.",
                "Juan 10:10"),

            ["John 13:34"] = new(
                "Un mandamiento nuevo os doy: Que os améis unos á otros: como os he amado, que también os améis los unos á los otros.",
                "Juan 13:34"),

            ["John 15:13"] = new(
                "Nadie tiene mayor amor que este, que ponga alguno su vida por sus amigos.",
                "Juan 15:13"),

            ["John 15:5"] = new(
                "Yo soy la vid, vosotros los pámpanos: el que está en mí, y yo en él, éste lleva mucho fruto; porque sin mí nada podéis hacer.",
                "Juan 15:5"),

            ["John 16:33"] = new(
                "Estas cosas os he hablado, para que en mí tengáis paz. En el mundo tendréis aflicción: mas confiad, yo he vencido al mundo.",
                "Juan 16:33"),

            ["Acts 4:12"] = new(
                "Y en ningún otro hay salud; porque no hay otro nombre debajo del cielo, dado á los hombres, en que podamos ser salvos.",
                "Hechos 4:12"),

            ["Acts 16:31"] = new(
                "Y ellos dijeron: Cree en el Señor Jesucristo, y serás salvo tú, y tu casa.",
                "Hechos 16:31"),

            ["Romans 1:16"] = new(
                "Porque no me avergüenzo del evangelio: porque es potencia de Dios para salud á todo aquel que cree; al Judío primeramente y también al Griego.",
                "Romanos 1:16"),

            ["Romans 5:8"] = new(
                "Mas Dios encarece su caridad para con nosotros, porque siendo aún pecadores, Cristo murió por nosotros.",
                "Romanos 5:8"),

            ["Romans 5:1"] = new(
                "Justificados pues por la fe, tenemos paz para con Dios por medio de nuestro Señor Jesucristo:",
                "Romanos 5:1"),

            ["Romans 8:1"] = new(
                "Ahora pues, ninguna condenación hay para los que están en Cristo Jesús, los que no andan conforme á la carne, mas conforme al espíritu.",
                "Romanos 8:1"),

            ["Romans 8:37"] = new(
                "Antes, en todas estas cosas hacemos más que vencer por medio de aquel que nos amó.",
                "Romanos 8:37"),

            ["Romans 10:9"] = new(
                "Que si confesares con tu boca al Señor Jesús, y creyeres en tu corazón que Dios le levantó de los muertos, serás salvo.",
                "Romanos 10:9"),

            ["Romans 10:13"] = new(
                "Porque todo aquel que invocare el nombre del Señor, será salvo.",
                "Romanos 10:13"),

            ["Romans 15:13"] = new(
                "Y el Dios de esperanza os llene de todo gozo y paz creyendo, para que abundéis en esperanza por la virtud del Espíritu Santo.",
                "Romanos 15:13"),

            ["1 Corinthians 10:13"] = new(
                "No os ha tomado tentación, sino humana: mas fiel es Dios, que no os dejará ser tentados más de lo que podéis llevar; antes dará también juntamente con la tentación la salida, para que podáis aguantar.",
                "1 Corintios 10:13"),

            ["1 Corinthians 13:4"] = new(
                "La caridad es sufrida, es benigna; la caridad no tiene envidia, la caridad no hace sinrazón, no se ensancha;",
                "1 Corintios 13:4"),

            ["1 Corinthians 13:13"] = new(
                "Y ahora permanecen la fe, la esperanza, y la caridad, estas tres: empero la mayor de ellas es la caridad.",
                "1 Corintios 13:13"),

            ["1 Corinthians 16:14"] = new(
                "Todas vuestras cosas sean hechas con caridad.",
                "1 Corintios 16:14"),

            ["2 Corinthians 5:17"] = new(
                "De modo que si alguno está en Cristo, nueva criatura es: las cosas viejas pasaron; he aquí todas son hechas nuevas.",
                "2 Corintios 5:17"),

            ["2 Corinthians 5:7"] = new(
                "(Porque por fe andamos, no por vista;)",
                "2 Corintios 5:7"),

            ["2 Corinthians 12:9"] = new(
                "Y me ha dicho: Bástate mi gracia; porque mi potencia en la flaqueza se perfecciona. Por tanto, de buena gana me gloriaré más bien en mis flaquezas, porque habite en mí la potencia de Cristo.",
                "2 Corintios 12:9"),

            ["Galatians 5:22"] = new(
                "Mas el fruto del Espíritu es: caridad, gozo, paz, tolerancia, benignidad, bondad, fe,",
                "Gálatas 5:22"),

            ["Galatians 6:9"] = new(
                "No nos cansemos, pues, de hacer bien; que á su tiempo segaremos, si no hubiéremos desmayado.",
                "Gálatas 6:9"),

            ["Galatians 5:1"] = new(
                "Estad, pues, firmes en la libertad con que Cristo nos hizo libres, y no volváis otra vez á ser presos en el yugo de servidumbre.",
                "Gálatas 5:1"),

            ["Ephesians 4:32"] = new(
                "Antes sed los unos con los otros benignos, misericordiosos, perdonándoos los unos á los otros, como también Dios os perdonó en Cristo.",
                "Efesios 4:32"),

            ["Ephesians 6:10"] = new(
                "Por lo demás, hermanos míos, confortaos en el Señor, y en la potencia de su fortaleza.",
                "Efesios 6:10"),

            ["Ephesians 3:20"] = new(
                "Y á Aquel que es poderoso para hacer todas las cosas mucho más abundantemente de lo que pedimos ó entendemos, por la potencia que obra en nosotros,",
                "Efesios 3:20"),

            ["Philippians 4:4"] = new(
                "Gozaos en el Señor siempre: otra vez digo: Que os gocéis.",
                "Filipenses 4:4"),

            ["Philippians 4:6"] = new(
                "Por nada estéis afanosos; sino sean notorias vuestras peticiones delante de Dios en toda oración y ruego, con hacimiento de gracias.",
                "Filipenses 4:6"),

            ["Philippians 4:7"] = new(
                "Y la paz de Dios, que sobrepuja todo entendimiento, guardará vuestros corazones y vuestros entendimientos en Cristo Jesús.",
                "Filipenses 4:7"),

            ["Colossians 3:23"] = new(
                "Y todo lo que hagáis, hacedlo de ánimo, como al Señor, y no á los hombres;",
                "Colosenses 3:23"),

            ["Colossians 3:2"] = new(
                "Poned la mira en las cosas de arriba, no en las de la tierra.",
                "Colosenses 3:2"),

            ["Colossians 3:15"] = new(
                "Y la paz de Dios gobierne en vuestros corazones, á la cual asimismo sois llamados en un cuerpo; y sed agradecidos.",
                "Colosenses 3:15"),

            ["1 Thessalonians 5:16"] = new(
                "Estad siempre gozosos.",
                "1 Tesalonicenses 5:16"),

            ["1 Thessalonians 5:17"] = new(
                "Orad sin cesar.",
                "1 Tesalonicenses 5:17"),

            ["1 Thessalonians 5:18"] = new(
                "Dad gracias en todo; porque esta es la voluntad de Dios para con vosotros en Cristo Jesús.",
                "1 Tesalonicenses 5:18"),

            ["2 Timothy 3:16"] = new(
                "Toda Escritura es inspirada divinamente y útil para enseñar, para redargüir, para corregir, para instituir en justicia,",
                "2 Timoteo 3:16"),

            ["2 Timothy 2:15"] = new(
                "Procura con diligencia presentarte á Dios aprobado, como obrero que no tiene de qué avergonzarse, que traza bien la palabra de verdad.",
                "2 Timoteo 2:15"),

            ["Hebrews 4:16"] = new(
                "Lleguémonos pues confiadamente al trono de la gracia, para alcanzar misericordia, y hallar gracia para el oportuno socorro.",
                "Hebreos 4:16"),

            ["Hebrews 10:23"] = new(
                "Mantengamos firme la profesión de nuestra fe sin fluctuar; que fiel es el que prometió:",
                "Hebreos 10:23"),

            ["Hebrews 12:2"] = new(
                "Puestos los ojos en al autor y consumador de la fe, en Jesús; el cual, habiéndole sido propuesto gozo, sufrió la cruz, menospreciando la vergüenza, y sentóse á la diestra del trono de Dios.",
                "Hebreos 12:2"),

            ["James 1:17"] = new(
                "Toda buena dádiva y todo don perfecto es de lo alto, que desciende del Padre de las luces, en el cual no hay mudanza, ni sombra de variación.",
                "Santiago 1:17"),

            ["James 1:2"] = new(
                "Hermanos míos, tened por sumo gozo cuando cayereis en diversas tentaciones;",
                "Santiago 1:2"),

            ["James 5:16"] = new(
                "Confesaos vuestras faltas unos á otros, y rogad los unos por los otros, para que seáis sanos; la oración del justo, obrando eficazmente, puede mucho.",
                "Santiago 5:16"),

            ["1 John 1:9"] = new(
                "Si confesamos nuestros pecados, él es fiel y justo para que nos perdone nuestros pecados, y nos limpie de toda maldad.",
                "1 Juan 1:9"),

            ["1 John 3:1"] = new(
                "Mirad cuál amor nos ha dado el Padre, que seamos llamados hijos de Dios: por esto el mundo no nos conoce, porque no le conoce á él.",
                "1 Juan 3:1"),

            ["1 John 5:14"] = new(
                "Y esta es la confianza que tenemos en él, que si demandáremos alguna cosa conforme á su voluntad, él nos oye.",
                "1 Juan 5:14"),

            ["Revelation 3:20"] = new(
                "He aquí, yo estoy á la puerta y llamo: si alguno oyere mi voz y abriere la puerta, entraré á él, y cenaré con él, y él conmigo.",
                "Apocalipsis 3:20"),

            ["Revelation 21:4"] = new(
                "Y limpiará Dios toda lágrima de los ojos de ellos; y la muerte no será más; y no habrá más llanto, ni clamor, ni dolor: porque las primeras cosas son pasadas.",
                "Apocalipsis 21:4"),

            ["Revelation 1:8"] = new(
                "Yo soy el Alpha y la Omega, principio y fin, dice el Señor, que es y que era y que ha de venir, el Todopoderoso.",
                "Apocalipsis 1:8"),

            ["Deuteronomy 31:6"] = new(
                "Esforzaos y cobrad ánimo; no temáis, ni tengáis miedo de ellos: que Jehová tu Dios es el que va contigo: no te dejará ni te desamparará.",
                "Deuteronomio 31:6"),

            ["Deuteronomy 31:8"] = new(
                "Y Jehová es el que va delante de ti; él será contigo, no te dejará, ni te desamparará; no temas, ni te intimides.",
                "Deuteronomio 31:8"),

            ["Deuteronomy 6:5"] = new(
                "Y amarás á Jehová tu Dios de todo tu corazón, y de toda tu alma, y con todo tu poder.",
                "Deuteronomio 6:5"),

            ["Exodus 14:14"] = new(
                "Jehová peleará por vosotros, y vosotros estaréis quedos.",
                "Éxodo 14:14"),

            ["Psalm 4:8"] = new(
                "En paz me acostaré, y asimismo dormiré; porque solo tú, Jehová, me harás estar confiado.",
                "Salmos 4:8"),

            ["Psalm 16:8"] = new(
                "A Jehová he puesto siempre delante de mí: porque está á mi diestra no seré conmovido.",
                "Salmos 16:8"),

            ["Psalm 18:2"] = new(
                "Jehová, roca mía y castillo mío, y mi libertador; Dios mío, fuerte mío, en él confiaré; escudo mío, y el cuerno de mi salud, mi refugio.",
                "Salmos 18:2"),

            ["Psalm 23:2"] = new(
                "En lugares de delicados pastos me hará yacer: junto á aguas de reposo me pastoreará.",
                "Salmos 23:2"),

            ["Psalm 23:3"] = new(
                "Confortará mi alma; guiaráme por sendas de justicia por amor de su nombre.",
                "Salmos 23:3"),

            ["Psalm 23:4"] = new(
                "Aunque ande en valle de sombra de muerte, no temeré mal alguno; porque tú estarás conmigo: tu vara y tu cayado me infundirán aliento.",
                "Salmos 23:4"),

            ["Psalm 23:6"] = new(
                "Ciertamente el bien y la misericordia me seguirán todos los días de mi vida: y en la casa de Jehová moraré por largos días.",
                "Salmos 23:6"),

            ["Psalm 30:5"] = new(
                "Porque un momento será su furor; mas en su voluntad está la vida: por la tarde durará el lloro, y á la mañana vendrá la alegría.",
                "Salmos 30:5"),

            ["Psalm 42:1"] = new(
                "Como el ciervo brama por las corrientes de las aguas, así clama por ti, oh Dios, el alma mía.",
                "Salmos 42:1"),

            ["Psalm 90:12"] = new(
                "Enséñanos de tal modo á contar nuestros días, que traigamos al corazón sabiduría.",
                "Salmos 90:12"),

            ["Psalm 103:12"] = new(
                "Cuanto está lejos el oriente del occidente, hizo alejar de nosotros nuestras rebeliones.",
                "Salmos 103:12"),

            ["Proverbs 1:7"] = new(
                "El principio de la sabiduría es el temor de Jehová: los insensatos desprecian la sabiduría y la enseñanza.",
                "Proverbios 1:7"),

            ["Proverbs 3:7"] = new(
                "No seas sabio en tu opinión: teme á Jehová, y apártate del mal;",
                "Proverbios 3:7"),

            ["Proverbs 9:10"] = new(
                "El temor de Jehová es el principio de la sabiduría; y la ciencia de los santos es inteligencia.",
                "Proverbios 9:10"),

            ["Proverbs 4:23"] = new(
                "Sobre toda cosa guardada guarda tu corazón; porque de él mana la vida.",
                "Proverbios 4:23"),

            ["Proverbs 15:1"] = new(
                "La blanda respuesta quita la ira: mas la palabra áspera hace subir el furor.",
                "Proverbios 15:1"),

            ["Proverbs 17:17"] = new(
                "En todo tiempo ama el amigo; y el hermano para la angustia es nacido.",
                "Proverbios 17:17"),

            ["Proverbs 18:10"] = new(
                "Torre fuerte es el nombre de Jehová: á él correrá el justo, y será levantado.",
                "Proverbios 18:10"),

            ["Isaiah 9:6"] = new(
                "Porque un niño nos es nacido, hijo nos es dado; y el principado sobre su hombro: y llamaráse su nombre Admirable, Consejero, Dios fuerte, Padre eterno, Príncipe de paz.",
                "Isaías 9:6"),

            ["Isaiah 40:8"] = new(
                "Sécase la hierba, cáese la flor: mas la palabra del Dios nuestro permanece para siempre.",
                "Isaías 40:8"),

            ["Lamentations 3:22"] = new(
                "Es por la misericordia de Jehová que no somos consumidos, porque nunca decayeron sus misericordias.",
                "Lamentaciones 3:22"),

            ["Lamentations 3:23"] = new(
                "Nuevas son cada mañana; grande es tu fidelidad.",
                "Lamentaciones 3:23"),

            ["Micah 7:7"] = new(
                "Yo empero á Jehová esperaré, esperaré al Dios de mi salud: el Dios mío me oirá.",
                "Miqueas 7:7"),

            ["Habakkuk 3:18"] = new(
                "Con todo, yo me alegraré en Jehová, y me gozaré en el Dios de mi salud.",
                "Habacuc 3:18"),

            ["Zephaniah 3:17"] = new(
                "Jehová en medio de ti, poderoso, él salvará; gozaráse sobre ti con alegría, callará de amor, se regocijará sobre ti con cantar.",
                "Sofonías 3:17"),

            ["Malachi 3:6"] = new(
                "Porque yo Jehová, no me mudo; y así vosotros, hijos de Jacob, no habéis sido consumidos.",
                "Malaquías 3:6"),

            ["Matthew 4:4"] = new(
                "Mas él respondiendo, dijo: Escrito está: No con solo el pan vivirá el hombre, mas con toda palabra que sale de la boca de Dios.",
                "Mateo 4:4"),

            ["Matthew 11:29"] = new(
                "Llevad mi yugo sobre vosotros, y aprended de mí, que soy manso y humilde de corazón; y hallaréis descanso para vuestras almas.",
                "Mateo 11:29"),

            ["Matthew 11:30"] = new(
                "Porque mi yugo es fácil, y ligera mi carga.",
                "Mateo 11:30"),

            ["Matthew 22:37"] = new(
                "Y Jesús le dijo: Amarás al Señor tu Dios de todo tu corazón, y de toda tu alma, y de toda tu mente.",
                "Mateo 22:37"),

            ["Matthew 22:39"] = new(
                "Y el segundo es semejante á éste: Amarás á tu prójimo como á ti mismo.",
                "Mateo 22:39"),

            ["Matthew 5:44"] = new(
                "Mas yo os digo: Amad á vuestros enemigos, bendecid á los que os maldicen, haced bien á los que os aborrecen, y orad por los que os ultrajan y os persiguen;",
                "Mateo 5:44"),

            ["Luke 6:31"] = new(
                "Y como queréis que os hagan los hombres, así hacedles también vosotros:",
                "Lucas 6:31"),

            ["Luke 2:11"] = new(
                "Que os ha nacido hoy, en la ciudad de David, un Salvador, que es CRISTO el Señor.",
                "Lucas 2:11"),

            ["John 6:35"] = new(
                "Y Jesús les dijo: Yo soy el pan de vida: el que á mí viene, nunca tendrá hambre; y el que en mí cree, no tendrá sed jamás.",
                "Juan 6:35"),

            ["John 4:24"] = new(
                "Dios es Espíritu; y los que le adoran, en espíritu y en verdad es necesario que adoren.",
                "Juan 4:24"),

            ["John 3:17"] = new(
                "Porque no envió Dios á su Hijo al mundo para que condene al mundo, mas para que el mundo sea salvo por él.",
                "Juan 3:17"),

            ["Acts 2:21"] = new(
                "Y será que todo aquel que invocare el nombre del Señor, será salvo.",
                "Hechos 2:21"),

            ["1 Corinthians 15:57"] = new(
                "Mas á Dios gracias, que nos da la victoria por el Señor nuestro Jesucristo.",
                "1 Corintios 15:57"),

            ["Titus 3:5"] = new(
                "No por obras de justicia que nosotros habíamos hecho, mas por su misericordia nos salvó, por el lavacro de la regeneración, y de la renovación del Espíritu Santo;",
                "Tito 3:5"),

            ["1 Timothy 6:6"] = new(
                "Empero grande granjería es la piedad con contentamiento.",
                "1 Timoteo 6:6"),

            ["Psalm 1:6"] = new(
                "Porque Jehová conoce el camino de los justos; mas la senda de los malos perecerá.",
                "Salmos 1:6"),

            ["Psalm 100:4"] = new(
                "Entrad por sus puertas con reconocimiento, por sus atrios con alabanza: alabadle, bendecid su nombre.",
                "Salmos 100:4"),

            ["Romans 8:31"] = new(
                "¿Pues qué diremos á esto? Si Dios por nosotros, ¿quién contra nosotros?",
                "Romanos 8:31"),

            ["Galatians 2:20"] = new(
                "Con Cristo estoy juntamente crucificado, y vivo, no ya yo, mas vive Cristo en mí: y lo que ahora vivo en la carne, lo vivo en la fe del Hijo de Dios, el cual me amó, y se entregó á sí mismo por mí.",
                "Gálatas 2:20"),

            ["1 Peter 3:15"] = new(
                "Sino santificad al Señor Dios en vuestros corazones, y estad siempre aparejados para responder con mansedumbre y reverencia á cada uno que os demande razón de la esperanza que hay en vosotros:",
                "1 Pedro 3:15"),

            ["1 Peter 2:9"] = new(
                "Mas vosotros sois linaje escogido, real sacerdocio, gente santa, pueblo adquirido, para que anunciéis las virtudes de aquel que os ha llamado de las tinieblas á su luz admirable:",
                "1 Pedro 2:9"),
        };
}
