/*
 * Picks one passage per calendar day from a fixed English pool and formats it as a quoted line
 * with its reference, in the interface language when a matching rendering exists. A day is turned
 * into a pool index by counting whole days from a fixed epoch and wrapping with a modulo, so the
 * choice depends only on the date. The chosen English entry goes through Display, which tries
 * Portuguese from the local map, then Korean, then Spanish from the VerseOfTheDayKorean and
 * VerseOfTheDaySpanish lookups, and keeps the English entry when no rendering is accepted. In
 * every lookup the English Reference string is the key that links the pool to its translations.
 * The Portuguese map is built once during static initialization from the row table declared above
 * it, so the declaration order of those two fields matters.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Pool of daily Bible passages, shown in the interface language when a
/// Portuguese, Korean or Spanish rendering is available.
/// </summary>
public static class VerseOfTheDay
{
    /// <summary>
    /// One passage as a value pair of text and reference, used for the English pool entries and for
    /// every rendering returned by the Portuguese map and the Korean and Spanish lookups. As a
    /// readonly record struct it is copied by value and compares equal when both strings match. Its
    /// default value holds null in both fields, which the Try methods below assign before any
    /// lookup. For English entries, Reference is the lookup key, so its exact spelling ties an
    /// entry to its translations.
    /// </summary>
    public readonly record struct Entry(string Text, string Reference);

    /// <summary>
    /// The rotation order of the daily verse: the entry at index i is shown on every day whose day
    /// offset, taken modulo Entries.Length, equals i. Inserting, removing or reordering entries
    /// moves the verse shown for every date, including dates already displayed. Each Reference here
    /// must match a key in PortugueseRows, and whatever keys the Korean and Spanish lookups use,
    /// character for character, or that entry stays in English. The array must stay non-empty,
    /// because EntryFor divides by its length.
    /// </summary>
    private static readonly Entry[] Entries =
    [
        new("For God so loved the world, that he gave his only begotten Son, that whosoever believeth in him should not perish, but have everlasting life.", "John 3:16"),
        new("The LORD is my shepherd; I shall not want.", "Psalm 23:1"),
        new("I can do all things through Christ which strengtheneth me.", "Philippians 4:13"),
        new("Trust in the LORD with all thine heart; and lean not unto thine own understanding.", "Proverbs 3:5"),
        new("In all thy ways acknowledge him, and he shall direct thy paths.", "Proverbs 3:6"),
        new("For I know the thoughts that I think toward you, saith the LORD, thoughts of peace, and not of evil, to give you an expected end.", "Jeremiah 29:11"),
        new("And we know that all things work together for good to them that love God, to them who are the called according to his purpose.", "Romans 8:28"),
        new("Have not I commanded thee? Be strong and of a good courage; be not afraid, neither be thou dismayed: for the LORD thy God is with thee whithersoever thou goest.", "Joshua 1:9"),
        new("But they that wait upon the LORD shall renew their strength; they shall mount up with wings as eagles; they shall run, and not be weary; and they shall walk, and not faint.", "Isaiah 40:31"),
        new("Come unto me, all ye that labour and are heavy laden, and I will give you rest.", "Matthew 11:28"),
        new("Be still, and know that I am God: I will be exalted among the heathen, I will be exalted in the earth.", "Psalm 46:10"),
        new("God is our refuge and strength, a very present help in trouble.", "Psalm 46:1"),
        new("Thy word is a lamp unto my feet, and a light unto my path.", "Psalm 119:105"),
        new("Thy word have I hid in mine heart, that I might not sin against thee.", "Psalm 119:11"),
        new("For all have sinned, and come short of the glory of God.", "Romans 3:23"),
        new("For the wages of sin is death; but the gift of God is eternal life through Jesus Christ our Lord.", "Romans 6:23"),
        new("For by grace are ye saved through faith; and that not of yourselves: it is the gift of God.", "Ephesians 2:8"),
        new("Not of works, lest any man should boast.", "Ephesians 2:9"),
        new("For we are his workmanship, created in Christ Jesus unto good works, which God hath before ordained that we should walk in them.", "Ephesians 2:10"),
        new("Jesus saith unto him, I am the way, the truth, and the life: no man cometh unto the Father, but by me.", "John 14:6"),
        new("Let not your heart be troubled: ye believe in God, believe also in me.", "John 14:1"),
        new("Peace I leave with you, my peace I give unto you: not as the world giveth, give I unto you. Let not your heart be troubled, neither let it be afraid.", "John 14:27"),
        new("But seek ye first the kingdom of God, and his righteousness; and all these things shall be added unto you.", "Matthew 6:33"),
        new("Delight thyself also in the LORD; and he shall give thee the desires of thine heart.", "Psalm 37:4"),
        new("Commit thy way unto the LORD; trust also in him; and he shall bring it to pass.", "Psalm 37:5"),
        new("For God hath not given us the spirit of fear; but of power, and of love, and of a sound mind.", "2 Timothy 1:7"),
        new("O taste and see that the LORD is good: blessed is the man that trusteth in him.", "Psalm 34:8"),
        new("I sought the LORD, and he heard me, and delivered me from all my fears.", "Psalm 34:4"),
        new("Jesus said unto her, I am the resurrection, and the life: he that believeth in me, though he were dead, yet shall he live.", "John 11:25"),
        new("Let your light so shine before men, that they may see your good works, and glorify your Father which is in heaven.", "Matthew 5:16"),
        new("Ye are the light of the world. A city that is set on an hill cannot be hid.", "Matthew 5:14"),
        new("We love him, because he first loved us.", "1 John 4:19"),
        new("He that loveth not knoweth not God; for God is love.", "1 John 4:8"),
        new("In the beginning was the Word, and the Word was with God, and the Word was God.", "John 1:1"),
        new("And the Word was made flesh, and dwelt among us, (and we beheld his glory, the glory as of the only begotten of the Father,) full of grace and truth.", "John 1:14"),
        new("In the beginning God created the heaven and the earth.", "Genesis 1:1"),
        new("This is the day which the LORD hath made; we will rejoice and be glad in it.", "Psalm 118:24"),
        new("I will lift up mine eyes unto the hills, from whence cometh my help.", "Psalm 121:1"),
        new("My help cometh from the LORD, which made heaven and earth.", "Psalm 121:2"),
        new("Thou wilt keep him in perfect peace, whose mind is stayed on thee: because he trusteth in thee.", "Isaiah 26:3"),
        new("Trust ye in the LORD for ever: for in the LORD JEHOVAH is everlasting strength.", "Isaiah 26:4"),
        new("But he was wounded for our transgressions, he was bruised for our iniquities: the chastisement of our peace was upon him; and with his stripes we are healed.", "Isaiah 53:5"),
        new("All we like sheep have gone astray; we have turned every one to his own way; and the LORD hath laid on him the iniquity of us all.", "Isaiah 53:6"),
        new("Go ye therefore, and teach all nations, baptizing them in the name of the Father, and of the Son, and of the Holy Ghost.", "Matthew 28:19"),
        new("And, lo, I am with you alway, even unto the end of the world.", "Matthew 28:20"),
        new("But ye shall receive power, after that the Holy Ghost is come upon you: and ye shall be witnesses unto me.", "Acts 1:8"),
        new("Rejoicing in hope; patient in tribulation; continuing instant in prayer.", "Romans 12:12"),
        new("And be not conformed to this world: but be ye transformed by the renewing of your mind, that ye may prove what is that good, and acceptable, and perfect, will of God.", "Romans 12:2"),
        new("Now faith is the substance of things hoped for, the evidence of things not seen.", "Hebrews 11:1"),
        new("But without faith it is impossible to please him: for he that cometh to God must believe that he is, and that he is a rewarder of them that diligently seek him.", "Hebrews 11:6"),
        new("Jesus Christ the same yesterday, and to day, and for ever.", "Hebrews 13:8"),
        new("Let your conversation be without covetousness; and be content with such things as ye have: for he hath said, I will never leave thee, nor forsake thee.", "Hebrews 13:5"),
        new("If any of you lack wisdom, let him ask of God, that giveth to all men liberally, and upbraideth not; and it shall be given him.", "James 1:5"),
        new("Draw nigh to God, and he will draw nigh to you.", "James 4:8"),
        new("Casting all your care upon him; for he careth for you.", "1 Peter 5:7"),
        new("He hath shewed thee, O man, what is good; and what doth the LORD require of thee, but to do justly, and to love mercy, and to walk humbly with thy God?", "Micah 6:8"),
        new("The LORD bless thee, and keep thee.", "Numbers 6:24"),
        new("The LORD make his face shine upon thee, and be gracious unto thee.", "Numbers 6:25"),
        new("The LORD lift up his countenance upon thee, and give thee peace.", "Numbers 6:26"),
        new("Let the words of my mouth, and the meditation of my heart, be acceptable in thy sight, O LORD, my strength, and my redeemer.", "Psalm 19:14"),
        new("The heavens declare the glory of God; and the firmament sheweth his handywork.", "Psalm 19:1"),
        new("The LORD is my light and my salvation; whom shall I fear? the LORD is the strength of my life; of whom shall I be afraid?", "Psalm 27:1"),
        new("Wait on the LORD: be of good courage, and he shall strengthen thine heart: wait, I say, on the LORD.", "Psalm 27:14"),
        new("Create in me a clean heart, O God; and renew a right spirit within me.", "Psalm 51:10"),
        new("What time I am afraid, I will trust in thee.", "Psalm 56:3"),
        new("Cast thy burden upon the LORD, and he shall sustain thee: he shall never suffer the righteous to be moved.", "Psalm 55:22"),
        new("I will praise thee; for I am fearfully and wonderfully made: marvellous are thy works; and that my soul knoweth right well.", "Psalm 139:14"),
        new("O give thanks unto the LORD, for he is good: for his mercy endureth for ever.", "Psalm 107:1"),
        new("The LORD is on my side; I will not fear: what can man do unto me?", "Psalm 118:6"),
        new("Except the LORD build the house, they labour in vain that build it.", "Psalm 127:1"),
        new("Behold, how good and how pleasant it is for brethren to dwell together in unity!", "Psalm 133:1"),
        new("The LORD is good to all: and his tender mercies are over all his works.", "Psalm 145:9"),
        new("Let every thing that hath breath praise the LORD. Praise ye the LORD.", "Psalm 150:6"),
        new("Commit thy works unto the LORD, and thy thoughts shall be established.", "Proverbs 16:3"),
        new("Train up a child in the way he should go: and when he is old, he will not depart from it.", "Proverbs 22:6"),
        new("To every thing there is a season, and a time to every purpose under the heaven.", "Ecclesiastes 3:1"),
        new("Let us hear the conclusion of the whole matter: Fear God, and keep his commandments: for this is the whole duty of man.", "Ecclesiastes 12:13"),
        new("Fear thou not; for I am with thee: be not dismayed; for I am thy God: I will strengthen thee; yea, I will help thee; yea, I will uphold thee with the right hand of my righteousness.", "Isaiah 41:10"),
        new("The LORD is good, a strong hold in the day of trouble; and he knoweth them that trust in him.", "Nahum 1:7"),
        new("Blessed are the peacemakers: for they shall be called the children of God.", "Matthew 5:9"),
        new("Blessed are the pure in heart: for they shall see God.", "Matthew 5:8"),
        new("Blessed are the poor in spirit: for theirs is the kingdom of heaven.", "Matthew 5:3"),
        new("Blessed are they that mourn: for they shall be comforted.", "Matthew 5:4"),
        new("Ask, and it shall be given you; seek, and ye shall find; knock, and it shall be opened unto you.", "Matthew 7:7"),
        new("But Jesus beheld them, and said unto them, With men this is impossible; but with God all things are possible.", "Matthew 19:26"),
        new("For with God nothing shall be impossible.", "Luke 1:37"),
        new("Then spake Jesus again unto them, saying, I am the light of the world: he that followeth me shall not walk in darkness, but shall have the light of life.", "John 8:12"),
        new("And ye shall know the truth, and the truth shall make you free.", "John 8:32"),
        new("The thief cometh not, but for to steal, and to kill, and to destroy: I am come that they might have life, and that they might have it more abundantly.", "John 10:10"),
        new("A new commandment I give unto you, That ye love one another; as I have loved you, that ye also love one another.", "John 13:34"),
        new("Greater love hath no man than this, that a man lay down his life for his friends.", "John 15:13"),
        new("I am the vine, ye are the branches: He that abideth in me, and I in him, the same bringeth forth much fruit: for without me ye can do nothing.", "John 15:5"),
        new("These things I have spoken unto you, that in me ye might have peace. In the world ye shall have tribulation: but be of good cheer; I have overcome the world.", "John 16:33"),
        new("Neither is there salvation in any other: for there is none other name under heaven given among men, whereby we must be saved.", "Acts 4:12"),
        new("And they said, Believe on the Lord Jesus Christ, and thou shalt be saved, and thy house.", "Acts 16:31"),
        new("For I am not ashamed of the gospel of Christ: for it is the power of God unto salvation to every one that believeth.", "Romans 1:16"),
        new("But God commendeth his love toward us, in that, while we were yet sinners, Christ died for us.", "Romans 5:8"),
        new("Therefore being justified by faith, we have peace with God through our Lord Jesus Christ.", "Romans 5:1"),
        new("There is therefore now no condemnation to them which are in Christ Jesus, who walk not after the flesh, but after the Spirit.", "Romans 8:1"),
        new("Nay, in all these things we are more than conquerors through him that loved us.", "Romans 8:37"),
        new("That if thou shalt confess with thy mouth the Lord Jesus, and shalt believe in thine heart that God hath raised him from the dead, thou shalt be saved.", "Romans 10:9"),
        new("For whosoever shall call upon the name of the Lord shall be saved.", "Romans 10:13"),
        new("Now the God of hope fill you with all joy and peace in believing, that ye may abound in hope, through the power of the Holy Ghost.", "Romans 15:13"),
        new("There hath no temptation taken you but such as is common to man: but God is faithful, who will not suffer you to be tempted above that ye are able; but will with the temptation also make a way to escape, that ye may be able to bear it.", "1 Corinthians 10:13"),
        new("Charity suffereth long, and is kind; charity envieth not; charity vaunteth not itself, is not puffed up.", "1 Corinthians 13:4"),
        new("And now abideth faith, hope, charity, these three; but the greatest of these is charity.", "1 Corinthians 13:13"),
        new("Let all your things be done with charity.", "1 Corinthians 16:14"),
        new("Therefore if any man be in Christ, he is a new creature: old things are passed away; behold, all things are become new.", "2 Corinthians 5:17"),
        new("For we walk by faith, not by sight.", "2 Corinthians 5:7"),
        new("And he said unto me, My grace is sufficient for thee: for my strength is made perfect in weakness.", "2 Corinthians 12:9"),
        new("But the fruit of the Spirit is love, joy, peace, longsuffering, gentleness, goodness, faith.", "Galatians 5:22"),
        new("And let us not be weary in well doing: for in due season we shall reap, if we faint not.", "Galatians 6:9"),
        new("Stand fast therefore in the liberty wherewith Christ hath made us free, and be not entangled again with the yoke of bondage.", "Galatians 5:1"),
        new("And be ye kind one to another, tenderhearted, forgiving one another, even as God for Christ's sake hath forgiven you.", "Ephesians 4:32"),
        new("Finally, my brethren, be strong in the Lord, and in the power of his might.", "Ephesians 6:10"),
        new("Now unto him that is able to do exceeding abundantly above all that we ask or think, according to the power that worketh in us.", "Ephesians 3:20"),
        new("Rejoice in the Lord alway: and again I say, Rejoice.", "Philippians 4:4"),
        new("Be careful for nothing; but in every thing by prayer and supplication with thanksgiving let your requests be made known unto God.", "Philippians 4:6"),
        new("And the peace of God, which passeth all understanding, shall keep your hearts and minds through Christ Jesus.", "Philippians 4:7"),
        new("And whatsoever ye do, do it heartily, as to the Lord, and not unto men.", "Colossians 3:23"),
        new("Set your affection on things above, not on things on the earth.", "Colossians 3:2"),
        new("And let the peace of God rule in your hearts, to the which also ye are called in one body; and be ye thankful.", "Colossians 3:15"),
        new("Rejoice evermore.", "1 Thessalonians 5:16"),
        new("Pray without ceasing.", "1 Thessalonians 5:17"),
        new("In every thing give thanks: for this is the will of God in Christ Jesus concerning you.", "1 Thessalonians 5:18"),
        new("All scripture is given by inspiration of God, and is profitable for doctrine, for reproof, for correction, for instruction in righteousness.", "2 Timothy 3:16"),
        new("Study to shew thyself approved unto God, a workman that needeth not to be ashamed, rightly dividing the word of truth.", "2 Timothy 2:15"),
        new("Let us therefore come boldly unto the throne of grace, that we may obtain mercy, and find grace to help in time of need.", "Hebrews 4:16"),
        new("Let us hold fast the profession of our faith without wavering; (for he is faithful that promised;)", "Hebrews 10:23"),
        new("Looking unto Jesus the author and finisher of our faith; who for the joy that was set before him endured the cross, despising the shame, and is set down at the right hand of the throne of God.", "Hebrews 12:2"),
        new("Every good gift and every perfect gift is from above, and cometh down from the Father of lights, with whom is no variableness, neither shadow of turning.", "James 1:17"),
        new("My brethren, count it all joy when ye fall into divers temptations.", "James 1:2"),
        new("The effectual fervent prayer of a righteous man availeth much.", "James 5:16"),
        new("If we confess our sins, he is faithful and just to forgive us our sins, and to cleanse us from all unrighteousness.", "1 John 1:9"),
        new("Behold, what manner of love the Father hath bestowed upon us, that we should be called the sons of God.", "1 John 3:1"),
        new("And this is the confidence that we have in him, that, if we ask any thing according to his will, he heareth us.", "1 John 5:14"),
        new("Behold, I stand at the door, and knock: if any man hear my voice, and open the door, I will come in to him, and will sup with him, and he with me.", "Revelation 3:20"),
        new("And God shall wipe away all tears from their eyes; and there shall be no more death, neither sorrow, nor crying, neither shall there be any more pain: for the former things are passed away.", "Revelation 21:4"),
        new("I am Alpha and Omega, the beginning and the ending, saith the Lord, which is, and which was, and which is to come, the Almighty.", "Revelation 1:8"),
        new("Be strong and of a good courage, fear not, nor be afraid of them: for the LORD thy God, he it is that doth go with thee; he will not fail thee, nor forsake thee.", "Deuteronomy 31:6"),
        new("And the LORD, he it is that doth go before thee; he will be with thee, he will not fail thee, neither forsake thee: fear not, neither be dismayed.", "Deuteronomy 31:8"),
        new("And thou shalt love the LORD thy God with all thine heart, and with all thy soul, and with all thy might.", "Deuteronomy 6:5"),
        new("The LORD shall fight for you, and ye shall hold your peace.", "Exodus 14:14"),
        new("I will both lay me down in peace, and sleep: for thou, LORD, only makest me dwell in safety.", "Psalm 4:8"),
        new("I have set the LORD always before me: because he is at my right hand, I shall not be moved.", "Psalm 16:8"),
        new("The LORD is my rock, and my fortress, and my deliverer; my God, my strength, in whom I will trust.", "Psalm 18:2"),
        new("He maketh me to lie down in green pastures: he leadeth me beside the still waters.", "Psalm 23:2"),
        new("He restoreth my soul: he leadeth me in the paths of righteousness for his name's sake.", "Psalm 23:3"),
        new("Yea, though I walk through the valley of the shadow of death, I will fear no evil: for thou art with me; thy rod and thy staff they comfort me.", "Psalm 23:4"),
        new("Surely goodness and mercy shall follow me all the days of my life: and I will dwell in the house of the LORD for ever.", "Psalm 23:6"),
        new("For his anger endureth but a moment; in his favour is life: weeping may endure for a night, but joy cometh in the morning.", "Psalm 30:5"),
        new("As the hart panteth after the water brooks, so panteth my soul after thee, O God.", "Psalm 42:1"),
        new("So teach us to number our days, that we may apply our hearts unto wisdom.", "Psalm 90:12"),
        new("As far as the east is from the west, so far hath he removed our transgressions from us.", "Psalm 103:12"),
        new("The fear of the LORD is the beginning of knowledge: but fools despise wisdom and instruction.", "Proverbs 1:7"),
        new("Be not wise in thine own eyes: fear the LORD, and depart from evil.", "Proverbs 3:7"),
        new("The fear of the LORD is the beginning of wisdom: and the knowledge of the holy is understanding.", "Proverbs 9:10"),
        new("Keep thy heart with all diligence; for out of it are the issues of life.", "Proverbs 4:23"),
        new("A soft answer turneth away wrath: but grievous words stir up anger.", "Proverbs 15:1"),
        new("A friend loveth at all times, and a brother is born for adversity.", "Proverbs 17:17"),
        new("The name of the LORD is a strong tower: the righteous runneth into it, and is safe.", "Proverbs 18:10"),
        new("For unto us a child is born, unto us a son is given: and the government shall be upon his shoulder: and his name shall be called Wonderful, Counsellor, The mighty God, The everlasting Father, The Prince of Peace.", "Isaiah 9:6"),
        new("The grass withereth, the flower fadeth: but the word of our God shall stand for ever.", "Isaiah 40:8"),
        new("It is of the LORD's mercies that we are not consumed, because his compassions fail not.", "Lamentations 3:22"),
        new("They are new every morning: great is thy faithfulness.", "Lamentations 3:23"),
        new("Therefore I will look unto the LORD; I will wait for the God of my salvation: my God will hear me.", "Micah 7:7"),
        new("Yet I will rejoice in the LORD, I will joy in the God of my salvation.", "Habakkuk 3:18"),
        new("The LORD thy God in the midst of thee is mighty; he will save, he will rejoice over thee with joy.", "Zephaniah 3:17"),
        new("For I am the LORD, I change not.", "Malachi 3:6"),
        new("But he answered and said, It is written, Man shall not live by bread alone, but by every word that proceedeth out of the mouth of God.", "Matthew 4:4"),
        new("Take my yoke upon you, and learn of me; for I am meek and lowly in heart: and ye shall find rest unto your souls.", "Matthew 11:29"),
        new("For my yoke is easy, and my burden is light.", "Matthew 11:30"),
        new("Jesus said unto him, Thou shalt love the Lord thy God with all thy heart, and with all thy soul, and with all thy mind.", "Matthew 22:37"),
        new("And the second is like unto it, Thou shalt love thy neighbour as thyself.", "Matthew 22:39"),
        new("But I say unto you, Love your enemies, bless them that curse you, do good to them that hate you, and pray for them which despitefully use you, and persecute you.", "Matthew 5:44"),
        new("And as ye would that men should do to you, do ye also to them likewise.", "Luke 6:31"),
        new("For unto you is born this day in the city of David a Saviour, which is Christ the Lord.", "Luke 2:11"),
        new("And Jesus said unto them, I am the bread of life: he that cometh to me shall never hunger; and he that believeth on me shall never thirst.", "John 6:35"),
        new("God is a Spirit: and they that worship him must worship him in spirit and in truth.", "John 4:24"),
        new("For God sent not his Son into the world to condemn the world; but that the world through him might be saved.", "John 3:17"),
        new("And it shall come to pass, that whosoever shall call on the name of the Lord shall be saved.", "Acts 2:21"),
        new("But thanks be to God, which giveth us the victory through our Lord Jesus Christ.", "1 Corinthians 15:57"),
        new("Not by works of righteousness which we have done, but according to his mercy he saved us, by the washing of regeneration, and renewing of the Holy Ghost.", "Titus 3:5"),
        new("But godliness with contentment is great gain.", "1 Timothy 6:6"),
        new("For the LORD knoweth the way of the righteous: but the way of the ungodly shall perish.", "Psalm 1:6"),
        new("Enter into his gates with thanksgiving, and into his courts with praise: be thankful unto him, and bless his name.", "Psalm 100:4"),
        new("What shall we then say to these things? If God be for us, who can be against us?", "Romans 8:31"),
        new("I am crucified with Christ: nevertheless I live; yet not I, but Christ liveth in me: and the life which I now live in the flesh I live by the faith of the Son of God, who loved me, and gave himself for me.", "Galatians 2:20"),
        new("But sanctify the Lord God in your hearts: and be ready always to give an answer to every man that asketh you a reason of the hope that is in you with meekness and fear.", "1 Peter 3:15"),
        new("But ye are a chosen generation, a royal priesthood, an holy nation, a peculiar people; that ye should shew forth the praises of him who hath called you out of darkness into his marvellous light.", "1 Peter 2:9"),
    ];

    /// <summary>Number of passages in the pool.</summary>
    public static int Count => Entries.Length;

    /// <summary>The full pool, for previews and verification.</summary>
    public static IReadOnlyList<Entry> All => Entries;

    /// <summary>
    /// The verse for a local date. Deterministic: consecutive days cycle the pool.
    /// </summary>
    public static string For(DateTime day) => Format(EntryFor(day));

    /// <summary>Number of passages that have a Portuguese rendering.</summary>
    public static int PortugueseCount => PortugueseByReference.Count;

    /// <summary>
    /// The displayed form of a pool entry under the current interface language —
    /// identity when the interface is not Portuguese or the reference is unmapped.
    /// </summary>
    public static Entry Localized(Entry english) =>
        AppLanguage.UsingPortuguese
            && PortugueseByReference.TryGetValue(english.Reference, out var pt)
            && !string.IsNullOrWhiteSpace(pt.Text)
                ? pt
                : english;

    /// <summary>
    /// Translation rows pairing an English reference, used as the lookup key, with the Portuguese
    /// text and the Portuguese form of the reference. A key matches only when it equals a pool
    /// Reference exactly, including case and spacing, because the map uses ordinal comparison. Rows
    /// need not follow the pool's order, since lookup goes by key. A row whose key has no pool
    /// entry is still stored and counted by PortugueseCount, but it is never shown. This field must
    /// stay declared above PortugueseByReference, because static initializers run in textual order
    /// and the map is built from this array.
    /// </summary>
    private static readonly (string English, Entry Portuguese)[] PortugueseRows =
    [
        ("John 3:16", new("Porque Deus amou o mundo de tal maneira que deu o seu Filho unigênito, para que todo aquele que nele crê não pereça, mas tenha a vida eterna.", "João 3:16")),
        ("Psalm 23:1", new("O Senhor é o meu pastor; nada me faltará.", "Salmos 23:1")),
        ("Philippians 4:13", new("Posso todas as coisas naquele que me fortalece.", "Filipenses 4:13")),
        ("Proverbs 3:5", new("Confia no Senhor de todo o teu coração, e não te estribes no teu próprio entendimento.", "Provérbios 3:5")),
        ("Proverbs 3:6", new("Reconhece-o em todos os teus caminhos, e ele endireitará as tuas veredas.", "Provérbios 3:6")),
        ("Jeremiah 29:11", new("Pois eu bem sei os planos que estou projetando para vós, diz o Senhor; planos de paz, e não de mal, para vos dar um futuro e uma esperança.", "Jeremias 29:11")),
        ("Romans 8:28", new("E sabemos que todas as coisas concorrem para o bem daqueles que amam a Deus, daqueles que são chamados segundo o seu propósito.", "Romanos 8:28")),
        ("Joshua 1:9", new("Não to mandei eu? Esforça-te, e tem bom ânimo; não te atemorizes, nem te espantes; porque o Senhor teu Deus está contigo, por onde quer que andares.", "Josué 1:9")),
        ("Isaiah 40:31", new("mas os que esperam no Senhor renovarão as suas forças; subirão com asas como águias; correrão, e não se cansarão; andarão, e não se fatigarão.", "Isaías 40:31")),
        ("Matthew 11:28", new("Vinde a mim, todos os que estai cansados e oprimidos, e eu vos aliviarei.", "Mateus 11:28")),
        ("Psalm 46:10", new("Aquietai-vos, e sabei que eu sou Deus; sou exaltado entre as nações, sou exaltado na terra.", "Salmos 46:10")),
        ("Psalm 46:1", new("Deus é o nosso refúgio e fortaleza, socorro bem presente na angústia.", "Salmos 46:1")),
        ("Psalm 119:105", new("Lâmpada para os meus pés é a tua palavra, e luz para o meu caminho.", "Salmos 119:105")),
        ("Psalm 119:11", new("Escondi a tua palavra no meu coração, para não pecar contra ti.", "Salmos 119:11")),
        ("Romans 3:23", new("Porque todos pecaram e destituídos estão da glória de Deus;", "Romanos 3:23")),
        ("Romans 6:23", new("Porque o salário do pecado é a morte, mas o dom gratuito de Deus é a vida eterna em Cristo Jesus nosso Senhor.", "Romanos 6:23")),
        ("Ephesians 2:8", new("Porque pela graça sois salvos, por meio da fé; e isto não vem de vós, é dom de Deus;", "Efésios 2:8")),
        ("Ephesians 2:9", new("não vem das obras, para que ninguém se glorie.", "Efésios 2:9")),
        ("Ephesians 2:10", new("Porque somos feitura sua, criados em Cristo Jesus para boas obras, as quais Deus antes preparou para que andássemos nelas.", "Efésios 2:10")),
        ("John 14:6", new("Respondeu-lhe Jesus: Eu sou o caminho, e a verdade, e a vida; ninguém vem ao Pai, senão por mim.", "João 14:6")),
        ("John 14:1", new("Não se turbe o vosso coração; credes em Deus, crede também em mim.", "João 14:1")),
        ("John 14:27", new("Deixo-vos a paz, a minha paz vos dou; eu não vo-la dou como o mundo a dá. Não se turbe o vosso coração, nem se atemorize.", "João 14:27")),
        ("Matthew 6:33", new("Mas buscai primeiro o seu reino e a sua justiça, e todas estas coisas vos serão acrescentadas.", "Mateus 6:33")),
        ("Psalm 37:4", new("Deleita-te também no Senhor, e ele te concederá o que deseja o teu coração.", "Salmos 37:4")),
        ("Psalm 37:5", new("Entrega o teu caminho ao Senhor; confia nele, e ele tudo fará.", "Salmos 37:5")),
        ("2 Timothy 1:7", new("Porque Deus não nos deu o espírito de covardia, mas de poder, de amor e de moderação.", "2 Timóteo 1:7")),
        ("Psalm 34:8", new("Provai, e vede que o Senhor é bom; bem-aventurado o homem que nele se refugia.", "Salmos 34:8")),
        ("Psalm 34:4", new("Busquei ao Senhor, e ele me respondeu, e de todos os meus temores me livrou.", "Salmos 34:4")),
        ("John 11:25", new("Declarou-lhe Jesus: Eu sou a ressurreição e a vida; quem crê em mim, ainda que morra, viverá;", "João 11:25")),
        ("Matthew 5:16", new("Assim resplandeça a vossa luz diante dos homens, para que vejam as vossas boas obras, e glorifiquem a vosso Pai, que está nos céus.", "Mateus 5:16")),
        ("Matthew 5:14", new("Vós sois a luz do mundo. Não se pode esconder uma cidade situada sobre um monte;", "Mateus 5:14")),
        ("1 John 4:19", new("Nós amamos, porque ele nos amou primeiro.", "1 João 4:19")),
        ("1 John 4:8", new("Aquele que não ama não conhece a Deus; porque Deus é amor.", "1 João 4:8")),
        ("John 1:1", new("No princípio era o Verbo, e o Verbo estava com Deus, e o Verbo era Deus.", "João 1:1")),
        ("John 1:14", new("E o Verbo se fez carne, e habitou entre nós, cheio de graça e de verdade; e vimos a sua glória, como a glória do unigênito do Pai.", "João 1:14")),
        ("Genesis 1:1", new("No princípio criou Deus os céus e a terra.", "Gênesis 1:1")),
        ("Psalm 118:24", new("Este é o dia que o Senhor fez; regozijemo-nos, e alegremo-nos nele.", "Salmos 118:24")),
        ("Psalm 121:1", new("Elevo os meus olhos para os montes; de onde me vem o socorro?", "Salmos 121:1")),
        ("Psalm 121:2", new("O meu socorro vem do Senhor, que fez os céus e a terra.", "Salmos 121:2")),
        ("Isaiah 26:3", new("Tu conservarás em paz aquele cuja mente está firme em ti; porque ele confia em ti.", "Isaías 26:3")),
        ("Isaiah 26:4", new("Confiai sempre no Senhor; porque o Senhor Deus é uma rocha eterna.", "Isaías 26:4")),
        ("Isaiah 53:5", new("Mas ele foi ferido por causa das nossas transgressões, e esmagado por causa das nossas iniqüidades; o castigo que nos traz a paz estava sobre ele, e pelas suas pisaduras fomos sarados.", "Isaías 53:5")),
        ("Isaiah 53:6", new("Todos nós andávamos desgarrados como ovelhas, cada um se desviava pelo seu caminho; mas o Senhor fez cair sobre ele a iniqüidade de todos nós.", "Isaías 53:6")),
        ("Matthew 28:19", new("Portanto ide, fazei discípulos de todas as nações, batizando-os em nome do Pai, e do Filho, e do Espírito Santo;", "Mateus 28:19")),
        ("Matthew 28:20", new("ensinando-os a observar todas as coisas que eu vos tenho mandado; e eis que eu estou convosco todos os dias, até a consumação dos séculos.", "Mateus 28:20")),
        ("Acts 1:8", new("Mas recebereis poder, ao descer sobre vós o Espírito Santo, e ser-me-eis testemunhas, tanto em Jerusalém, como em toda a Judéia e Samária, e até os confins da terra.", "Atos 1:8")),
        ("Romans 12:12", new("alegrai-vos na esperança, sede pacientes na tribulação, perseverai na oração;", "Romanos 12:12")),
        ("Romans 12:2", new("E não vos conformeis a este mundo, mas transformai-vos pela renovação da vossa mente, para que experimenteis qual seja a boa, agradável, e perfeita vontade de Deus.", "Romanos 12:2")),
        ("Hebrews 11:1", new("Ora, a fé é o firme fundamento das coisas que se esperam, e a prova das coisas que não se vêem.", "Hebreus 11:1")),
        ("Hebrews 11:6", new("Ora, sem fé é impossível agradar a Deus; porque é necessário que aquele que se aproxima de Deus creia que ele existe, e que é galardoador dos que o buscam.", "Hebreus 11:6")),
        ("Hebrews 13:8", new("Jesus Cristo é o mesmo, ontem, e hoje, e eternamente.", "Hebreus 13:8")),
        ("Hebrews 13:5", new("Seja a vossa vida isenta de ganância, contentando-vos com o que tendes; porque ele mesmo disse: Não te deixarei, nem te desampararei.", "Hebreus 13:5")),
        ("James 1:5", new("Ora, se algum de vós tem falta de sabedoria, peça-a a Deus, que a todos dá liberalmente e não censura, e ser-lhe-á dada.", "Tiago 1:5")),
        ("James 4:8", new("Chegai-vos para Deus, e ele se chegará para vós. Limpai as mãos, pecadores; e, vós de espírito vacilante, purificai os corações.", "Tiago 4:8")),
        ("1 Peter 5:7", new("lançando sobre ele toda a vossa ansiedade, porque ele tem cuidado de vós.", "1 Pedro 5:7")),
        ("Micah 6:8", new("Ele te declarou, ó homem, o que é bom; e que é o que o Senhor requer de ti, senão que pratiques a justiça, e ames a benevolência, e andes humildemente com o teu Deus?", "Miquéias 6:8")),
        ("Numbers 6:24", new("O Senhor te abençoe e te guarde;", "Números 6:24")),
        ("Numbers 6:25", new("o Senhor faça resplandecer o seu rosto sobre ti, e tenha misericórdia de ti;", "Números 6:25")),
        ("Numbers 6:26", new("o Senhor levante sobre ti o seu rosto, e te dê a paz.", "Números 6:26")),
        ("Psalm 19:14", new("Sejam agradáveis as palavras da minha boca e a meditação do meu coração perante a tua face, Senhor, Rocha minha e Redentor meu!", "Salmos 19:14")),
        ("Psalm 19:1", new("Os céus proclamam a glória de Deus e o firmamento anuncia a obra das suas mãos.", "Salmos 19:1")),
        ("Psalm 27:1", new("O Senhor é a minha luz e a minha salvação; a quem temerei? O Senhor é a força da minha vida; de quem me recearei?", "Salmos 27:1")),
        ("Psalm 27:14", new("Espera tu pelo Senhor; anima-te, e fortalece o teu coração; espera, pois, pelo Senhor.", "Salmos 27:14")),
        ("Psalm 51:10", new("Cria em mim, ó Deus, um coração puro, e renova em mim um espírito estável.", "Salmos 51:10")),
        ("Psalm 56:3", new("No dia em que eu temer, hei de confiar em ti.", "Salmos 56:3")),
        ("Psalm 55:22", new("Lança o teu fardo sobre o Senhor, e ele te susterá; nunca permitirá que o justo seja abalado.", "Salmos 55:22")),
        ("Psalm 139:14", new("Eu te louvarei, porque de um modo tão admirável e maravilhoso fui formado; maravilhosas são as tuas obras, e a minha alma o sabe muito bem.", "Salmos 139:14")),
        ("Psalm 107:1", new("Dai graças ao Senhor, porque ele é bom; porque a sua benignidade dura para sempre;", "Salmos 107:1")),
        ("Psalm 118:6", new("O Senhor é por mim, não recearei; que me pode fazer o homem?", "Salmos 118:6")),
        ("Psalm 127:1", new("Se o Senhor não edificar a casa, em vão trabalham os que a edificam; se o Senhor não guardar a cidade, em vão vigia a sentinela.", "Salmos 127:1")),
        ("Psalm 133:1", new("Oh! quão bom e quão suave é que os irmãos vivam em união!", "Salmos 133:1")),
        ("Psalm 145:9", new("O Senhor é bom para todos, e as suas misericórdias estão sobre todas as suas obras.", "Salmos 145:9")),
        ("Psalm 150:6", new("Tudo quanto tem fôlego louve ao Senhor. Louvai ao Senhor!", "Salmos 150:6")),
        ("Proverbs 16:3", new("Entrega ao Senhor as tuas obras, e teus desígnios serão estabelecidos.", "Provérbios 16:3")),
        ("Proverbs 22:6", new("Instrui o menino no caminho em que deve andar, e até quando envelhecer não se desviará dele.", "Provérbios 22:6")),
        ("Ecclesiastes 3:1", new("Tudo tem a sua ocasião própria, e há tempo para todo propósito debaixo do céu.", "Eclesiastes 3:1")),
        ("Ecclesiastes 12:13", new("Este é o fim do discurso; tudo já foi ouvido: Teme a Deus, e guarda os seus mandamentos; porque isto é todo o dever do homem.", "Eclesiastes 12:13")),
        ("Isaiah 41:10", new("não temas, porque eu sou contigo; não te assombres, porque eu sou teu Deus; eu te fortaleço, e te ajudo, e te sustento com a destra da minha justiça.", "Isaías 41:10")),
        ("Nahum 1:7", new("O Senhor é bom, uma fortaleza no dia da angústia; e conhece os que nele confiam.", "Naum 1:7")),
        ("Matthew 5:9", new("Bem-aventurados os pacificadores, porque eles serão chamados filhos de Deus.", "Mateus 5:9")),
        ("Matthew 5:8", new("Bem-aventurados os limpos de coração, porque eles verão a Deus.", "Mateus 5:8")),
        ("Matthew 5:3", new("Bem-aventurados os humildes de espírito, porque deles é o reino dos céus.", "Mateus 5:3")),
        ("Matthew 5:4", new("Bem-aventurados os que choram, porque eles serão consolados.", "Mateus 5:4")),
        ("Matthew 7:7", new("Pedí, e dar-se-vos-á; buscai, e achareis; batei e abrir-se-vos-á.", "Mateus 7:7")),
        ("Matthew 19:26", new("Jesus, fixando neles o olhar, respondeu: Aos homens é isso impossível, mas a Deus tudo é possível.", "Mateus 19:26")),
        ("Luke 1:37", new("porque para Deus nada será impossível.", "Lucas 1:37")),
        ("John 8:12", new("Então Jesus tornou a falar-lhes, dizendo: Eu sou a luz do mundo; quem me segue de modo algum andará em trevas, mas terá a luz da vida.", "João 8:12")),
        ("John 8:32", new("e conhecereis a verdade, e a verdade vos libertará.", "João 8:32")),
        ("John 10:10", new("O ladrão não vem senão para roubar, matar e destruir; eu vim para que tenham vida e a tenham em abundância.", "João 10:10")),
        ("John 13:34", new("Um novo mandamento vos dou: que vos ameis uns aos outros; assim como eu vos amei a vós, que também vós vos ameis uns aos outros.", "João 13:34")),
        ("John 15:13", new("Ninguém tem maior amor do que este, de dar alguém a sua vida pelos seus amigos.", "João 15:13")),
        ("John 15:5", new("Eu sou a videira; vós sois as varas. Quem permanece em mim e eu nele, esse dá muito fruto; porque sem mim nada podeis fazer.", "João 15:5")),
        ("John 16:33", new("Tenho-vos dito estas coisas, para que em mim tenhais paz. No mundo tereis tribulações; mas tende bom ânimo, eu venci o mundo.", "João 16:33")),
        ("Acts 4:12", new("E em nenhum outro há salvação; porque debaixo do céu nenhum outro nome há, dado entre os homens, em que devamos ser salvos.", "Atos 4:12")),
        ("Acts 16:31", new("Responderam eles: Crê no Senhor Jesus e serás salvo, tu e tua casa.", "Atos 16:31")),
        ("Romans 1:16", new("Porque não me envergonho do evangelho, pois é o poder de Deus para salvação de todo aquele que crê; primeiro do judeu, e também do grego.", "Romanos 1:16")),
        ("Romans 5:8", new("Mas Deus dá prova do seu amor para conosco, em que, quando éramos ainda pecadores, Cristo morreu por nós.", "Romanos 5:8")),
        ("Romans 5:1", new("Justificados, pois, pela fé, tenhamos paz com Deus, por nosso Senhor Jesus Cristo,", "Romanos 5:1")),
        ("Romans 8:1", new("Portanto, agora nenhuma condenação há para os que estão em Cristo Jesus.", "Romanos 8:1")),
        ("Romans 8:37", new("Mas em todas estas coisas somos mais que vencedores, por aquele que nos amou.", "Romanos 8:37")),
        ("Romans 10:9", new("Porque, se com a tua boca confessares a Jesus como Senhor, e em teu coração creres que Deus o ressuscitou dentre os mortos, será salvo;", "Romanos 10:9")),
        ("Romans 10:13", new("Porque: Todo aquele que invocar o nome do Senhor será salvo.", "Romanos 10:13")),
        ("Romans 15:13", new("Ora, o Deus de esperança vos encha de todo o gozo e paz na vossa fé, para que abundeis na esperança pelo poder do Espírito Santo.", "Romanos 15:13")),
        ("1 Corinthians 10:13", new("Não vos sobreveio nenhuma tentação, senão humana; mas fiel é Deus, o qual não deixará que sejais tentados acima do que podeis resistir, antes com a tentação dará também o meio de saída, para que a possais suportar.", "1 Coríntios 10:13")),
        ("1 Corinthians 13:4", new("O amor é sofredor, é benigno; o amor não é invejoso; o amor não se vangloria, não se ensoberbece,", "1 Coríntios 13:4")),
        ("1 Corinthians 13:13", new("Agora, pois, permanecem a fé, a esperança, o amor, estes três; mas o maior destes é o amor.", "1 Coríntios 13:13")),
        ("1 Corinthians 16:14", new("Todas as vossas obras sejam feitas em amor.", "1 Coríntios 16:14")),
        ("2 Corinthians 5:17", new("Pelo que, se alguém está em Cristo, nova criatura é; as coisas velhas já passaram; eis que tudo se fez novo.", "2 Coríntios 5:17")),
        ("2 Corinthians 5:7", new("(porque andamos por fé, e não por vista);", "2 Coríntios 5:7")),
        ("2 Corinthians 12:9", new("e ele me disse: A minha graça te basta, porque o meu poder se aperfeiçoa na fraqueza. Por isso, de boa vontade antes me gloriarei nas minhas fraquezas, a fim de que repouse sobre mim o poder de Cristo.", "2 Coríntios 12:9")),
        ("Galatians 5:22", new("Mas o fruto do Espírito é: o amor, o gozo, a paz, a longanimidade, a benignidade, a bondade, a fidelidade.", "Gálatas 5:22")),
        ("Galatians 6:9", new("E não nos cansemos de fazer o bem, porque a seu tempo ceifaremos, se não houvermos desfalecido.", "Gálatas 6:9")),
        ("Galatians 5:1", new("Para a liberdade Cristo nos libertou; permanecei, pois, firmes e não vos dobreis novamente a um jogo de escravidão.", "Gálatas 5:1")),
        ("Ephesians 4:32", new("Antes sede bondosos uns para com os outros, compassivos, perdoando-vos uns aos outros, como também Deus vos perdoou em Cristo.", "Efésios 4:32")),
        ("Ephesians 6:10", new("Finalmente, fortalecei-vos no Senhor e na força do seu poder.", "Efésios 6:10")),
        ("Ephesians 3:20", new("Ora, àquele que é poderoso para fazer tudo muito mais abundantemente além daquilo que pedimos ou pensamos, segundo o poder que em nós opera,", "Efésios 3:20")),
        ("Philippians 4:4", new("Regozijai-vos sempre no Senhor; outra vez digo, regozijai- vos.", "Filipenses 4:4")),
        ("Philippians 4:6", new("Não andeis ansiosos por coisa alguma; antes em tudo sejam os vossos pedidos conhecidos diante de Deus pela oração e súplica com ações de graças;", "Filipenses 4:6")),
        ("Philippians 4:7", new("e a paz de Deus, que excede todo o entendimento, guardará os vossos corações e os vossos pensamentos em Cristo Jesus.", "Filipenses 4:7")),
        ("Colossians 3:23", new("E tudo quanto fizerdes, fazei-o de coração, como ao Senhor, e não aos homens,", "Colossenses 3:23")),
        ("Colossians 3:2", new("Pensai nas coisas que são de cima, e não nas que são da terra;", "Colossenses 3:2")),
        ("Colossians 3:15", new("E a paz de Cristo, para a qual também fostes chamados em um corpo, domine em vossos corações; e sede agradecidos.", "Colossenses 3:15")),
        ("1 Thessalonians 5:16", new("Regozijai-vos sempre.", "1 Tessalonicenses 5:16")),
        ("1 Thessalonians 5:17", new("Orai sem cessar.", "1 Tessalonicenses 5:17")),
        ("1 Thessalonians 5:18", new("Em tudo dai graças; porque esta é a vontade de Deus em Cristo Jesus para convosco.", "1 Tessalonicenses 5:18")),
        ("2 Timothy 3:16", new("Toda Escritura é divinamente inspirada e proveitosa para ensinar, para repreender, para corrigir, para instruir em justiça;", "2 Timóteo 3:16")),
        ("2 Timothy 2:15", new("Procura apresentar-te diante de Deus aprovado, como obreiro que não tem de que se envergonhar, que maneja bem a palavra da verdade.", "2 Timóteo 2:15")),
        ("Hebrews 4:16", new("Cheguemo-nos, pois, confiadamente ao trono da graça, para que recebamos misericórdia e achemos graça, a fim de sermos socorridos no momento oportuno.", "Hebreus 4:16")),
        ("Hebrews 10:23", new("retenhamos inabalável a confissão da nossa esperança, porque fiel é aquele que fez a promessa;", "Hebreus 10:23")),
        ("Hebrews 12:2", new("fitando os olhos em Jesus, autor e consumador da nossa fé, o qual, pelo gozo que lhe está proposto, suportou a cruz, desprezando a ignomínia, e está assentado à direita do trono de Deus.", "Hebreus 12:2")),
        ("James 1:17", new("Toda boa dádiva e todo dom perfeito vêm do alto, descendo do Pai das luzes, em quem não há mudança nem sombra de variação.", "Tiago 1:17")),
        ("James 1:2", new("Meus irmãos, tende por motivo de grande gozo o passardes por várias provações,", "Tiago 1:2")),
        ("James 5:16", new("Confessai, portanto, os vossos pecados uns aos outros, e orai uns pelos outros, para serdes curados. A súplica de um justo pode muito na sua atuação.", "Tiago 5:16")),
        ("1 John 1:9", new("Se confessarmos os nossos pecados, ele é fiel e justo para nos perdoar os pecados e nos purificar de toda injustiça.", "1 João 1:9")),
        ("1 John 3:1", new("Vede que grande amor nos tem concedido o Pai: que fôssemos chamados filhos de Deus; e nós o somos. Por isso o mundo não nos conhece; porque não conheceu a ele.", "1 João 3:1")),
        ("1 John 5:14", new("E esta é a confiança que temos nele, que se pedirmos alguma coisa segundo a sua vontade, ele nos ouve.", "1 João 5:14")),
        ("Revelation 3:20", new("Eis que estou à porta e bato; se alguém ouvir a minha voz, e abrir a porta, entrarei em sua casa, e com ele cearei, e ele comigo.", "Apocalipse 3:20")),
        ("Revelation 21:4", new("Ele enxugará de seus olhos toda lágrima; e não haverá mais morte, nem haverá mais pranto, nem lamento, nem dor; porque já as primeiras coisas são passadas.", "Apocalipse 21:4")),
        ("Revelation 1:8", new("Eu sou o Alfa e o èmega, diz o Senhor Deus, aquele que é, e que era, e que há de vir, o Todo-Poderoso.", "Apocalipse 1:8")),
        ("Deuteronomy 31:6", new("Sede fortes e corajosos; não temais, nem vos atemorizeis diante deles; porque o Senhor vosso Deus é quem vai convosco. Não vos deixará, nem vos desamparará.", "Deuteronômio 31:6")),
        ("Deuteronomy 31:8", new("O Senhor, pois, é aquele que vai adiante de ti; ele será contigo, não te deixará, nem te desamparará. Não temas, nem te espantes.", "Deuteronômio 31:8")),
        ("Deuteronomy 6:5", new("Amarás, pois, ao Senhor teu Deus de todo o teu coração, de toda a tua alma e de todas as tuas forças.", "Deuteronômio 6:5")),
        ("Exodus 14:14", new("o Senhor pelejará por vós; e vós vos calareis.", "Êxodo 14:14")),
        ("Psalm 4:8", new("Em paz me deitarei e dormirei, porque só tu, Senhor, me fazes habitar em segurança.", "Salmos 4:8")),
        ("Psalm 16:8", new("Tenho posto o Senhor continuamente diante de mim; porquanto ele está à minha mão direita, não serei abalado.", "Salmos 16:8")),
        ("Psalm 18:2", new("O Senhor é a minha rocha, a minha fortaleza e o meu libertador; o meu Deus, o meu rochedo, em quem me refúgio; o meu escudo, a força da minha salvação, e o meu alto refúgio.", "Salmos 18:2")),
        ("Psalm 23:2", new("Deitar-me faz em pastos verdejantes; guia-me mansamente a águas tranqüilas.", "Salmos 23:2")),
        ("Psalm 23:3", new("Refrigera a minha alma; guia-me nas veredas da justiça por amor do seu nome.", "Salmos 23:3")),
        ("Psalm 23:4", new("Ainda que eu ande pelo vale da sombra da morte, não temerei mal algum, porque tu estás comigo; a tua vara e o teu cajado me consolam.", "Salmos 23:4")),
        ("Psalm 23:6", new("Certamente que a bondade e a misericórdia me seguirão todos os dias da minha vida, e habitarei na casa do Senhor por longos dias.", "Salmos 23:6")),
        ("Psalm 30:5", new("Porque a sua ira dura só um momento; no seu favor está a vida. O choro pode durar uma noite; pela manhã, porém, vem o cântico de júbilo.", "Salmos 30:5")),
        ("Psalm 42:1", new("Como o cervo anseia pelas correntes das águas, assim a minha alma anseia por ti, ó Deus!", "Salmos 42:1")),
        ("Psalm 90:12", new("Ensina-nos a contar os nossos dias de tal maneira que alcancemos corações sábios.", "Salmos 90:12")),
        ("Psalm 103:12", new("Quanto o oriente está longe do ocidente, tanto tem ele afastado de nós as nossas transgressões.", "Salmos 103:12")),
        ("Proverbs 1:7", new("O temor do Senhor é o princípio do conhecimento; mas os insensatos desprezam a sabedoria e a instrução.", "Provérbios 1:7")),
        ("Proverbs 3:7", new("Não sejas sábio a teus próprios olhos; teme ao Senhor e aparta-te do mal.", "Provérbios 3:7")),
        ("Proverbs 9:10", new("O temor do Senhor é o princípio sabedoria; e o conhecimento do Santo é o entendimento.", "Provérbios 9:10")),
        ("Proverbs 4:23", new("Guarda com toda a diligência o teu coração, porque dele procedem as fontes da vida.", "Provérbios 4:23")),
        ("Proverbs 15:1", new("A resposta branda desvia o furor, mas a palavra dura suscita a ira.", "Provérbios 15:1")),
        ("Proverbs 17:17", new("O amigo ama em todo o tempo; e para a angústia nasce o irmão.", "Provérbios 17:17")),
        ("Proverbs 18:10", new("Torre forte é o nome do Senhor; para ela corre o justo, e está seguro.", "Provérbios 18:10")),
        ("Isaiah 9:6", new("Porque um menino nos nasceu, um filho se nos deu; e o governo estará sobre os seus ombros; e o seu nome será: Maravilhoso Conselheiro, Deus Forte, Pai Eterno, Príncipe da Paz.", "Isaías 9:6")),
        ("Isaiah 40:8", new("Seca-se a erva, e murcha a flor; mas a palavra de nosso Deus subsiste eternamente.", "Isaías 40:8")),
        ("Lamentations 3:22", new("A benignidade do Senhor jamais acaba, as suas misericórdias não têm fim;", "Lamentações 3:22")),
        ("Lamentations 3:23", new("renovam-se cada manhã. Grande é a tua fidelidade.", "Lamentações 3:23")),
        ("Micah 7:7", new("Eu, porém, confiarei no Senhor; esperarei no Deus da minha salvação. O meu Deus me ouvirá.", "Miquéias 7:7")),
        ("Habakkuk 3:18", new("todavia eu me alegrarei no Senhor, exultarei no Deus da minha salvação.", "Habacuque 3:18")),
        ("Zephaniah 3:17", new("O Senhor teu Deus está no meio de ti, poderoso para te salvar; ele se deleitará em ti com alegria; renovar-te-á no seu amor, regozijar-se-á em ti com júbilo.", "Sofonias 3:17")),
        ("Malachi 3:6", new("Pois eu, o Senhor, não mudo; por isso vós, ó filhos de Jacó, não sois consumidos.", "Malaquias 3:6")),
        ("Matthew 4:4", new("Mas Jesus lhe respondeu: Está escrito: Nem só de pão viverá o homem, mas de toda palavra que sai da boca de Deus.", "Mateus 4:4")),
        ("Matthew 11:29", new("Tomai sobre vós o meu jugo, e aprendei de mim, que sou manso e humilde de coração; e achareis descanso para as vossas almas.", "Mateus 11:29")),
        ("Matthew 11:30", new("Porque o meu jugo é suave, e o meu fardo e leve.", "Mateus 11:30")),
        ("Matthew 22:37", new("Respondeu-lhe Jesus: Amarás ao Senhor teu Deus de todo o teu coração, de toda a tua alma, e de todo o teu entendimento.", "Mateus 22:37")),
        ("Matthew 22:39", new("E o segundo, semelhante a este, é: Amarás ao teu próximo como a ti mesmo.", "Mateus 22:39")),
        ("Matthew 5:44", new("Eu, porém, vos digo: Amai aos vossos inimigos, e orai pelos que vos perseguem;", "Mateus 5:44")),
        ("Luke 6:31", new("Assim como quereis que os homens vos façam, do mesmo modo lhes fazei vós também.", "Lucas 6:31")),
        ("Luke 2:11", new("É que vos nasceu hoje, na cidade de Davi, o Salvador, que é Cristo, o Senhor.", "Lucas 2:11")),
        ("John 6:35", new("Declarou-lhes Jesus. Eu sou o pão da vida; aquele que vem a mim, de modo algum terá fome, e quem crê em mim jamais tará sede.", "João 6:35")),
        ("John 4:24", new("Deus é Espírito, e é necessário que os que o adoram o adorem em espírito e em verdade.", "João 4:24")),
        ("John 3:17", new("Porque Deus enviou o seu Filho ao mundo, não para que julgasse o mundo, mas para que o mundo fosse salvo por ele.", "João 3:17")),
        ("Acts 2:21", new("e acontecerá que todo aquele que invocar o nome do Senhor será salvo.", "Atos 2:21")),
        ("1 Corinthians 15:57", new("Mas graça a Deus que nos dá a vitória por nosso Senhor Jesus Cristo.", "1 Coríntios 15:57")),
        ("Titus 3:5", new("não em virtude de obras de justiça que nós houvéssemos feito, mas segundo a sua misericórdia, nos salvou mediante o lavar da regeneração e renovação pelo Espírito Santo,", "Tito 3:5")),
        ("1 Timothy 6:6", new("e, de fato, é grande fonte de lucro a piedade com o contentamento.", "1 Timóteo 6:6")),
        ("Psalm 1:6", new("porque o Senhor conhece o caminho dos justos, mas o caminho dos ímpios conduz à ruína.", "Salmos 1:6")),
        ("Psalm 100:4", new("Entrai pelas suas portas com ação de graças, e em seus átrios com louvor; dai-lhe graças e bendizei o seu nome.", "Salmos 100:4")),
        ("Romans 8:31", new("Que diremos, pois, a estas coisas? Se Deus é por nós, quem será contra nós?", "Romanos 8:31")),
        ("Galatians 2:20", new("Já estou crucificado com Cristo; e vivo, não mais eu, mas Cristo vive em mim; e a vida que agora vivo na carne, vivo-a na fé no filho de Deus, o qual me amou, e se entregou a si mesmo por mim.", "Gálatas 2:20")),
        ("1 Peter 3:15", new("antes santificai em vossos corações a Cristo como Senhor; e estai sempre preparados para responder com mansidão e temor a todo aquele que vos pedir a razão da esperança que há em vós;", "1 Pedro 3:15")),
        ("1 Peter 2:9", new("Mas vós sois a geração eleita, o sacerdócio real, a nação santa, o povo adquirido, para que anuncieis as grandezas daquele que vos chamou das trevas para a sua maravilhosa luz;", "1 Pedro 2:9")),
    ];

    /// <summary>
    /// Builds the reference-to-Portuguese lookup once, while the type is initialized, by copying
    /// every row of PortugueseRows into a new dictionary. Localized and PortugueseCount read only
    /// the result, so edits to the row table take effect only through this method. If
    /// PortugueseRows were still null here, the foreach would throw and the whole type would fail
    /// to initialize.
    /// </summary>
    private static Dictionary<string, Entry> CreatePortugueseMap()
    {
        // Ordinal comparison matches keys by exact character values, independent of the current
        // culture and case-sensitive. For example, a lookup for "psalm 23:1" would miss the key
        // "Psalm 23:1", and Localized would then fall back to English.
        var map = new Dictionary<string, Entry>(StringComparer.Ordinal);
        // Each row is deconstructed into its English key and its Portuguese entry. The loop walks
        // the rows in declaration order, which matters only when two rows share a key.
        foreach (var (english, portuguese) in PortugueseRows)
        {
            // Assignment through the indexer overwrites an existing key rather than throwing, so a
            // duplicate English reference keeps the last row in the table and PortugueseCount ends
            // up below the number of rows. Calling Add instead would throw ArgumentException on a
            // duplicate and make the type initializer fail.
            map[english] = portuguese;
        }

        // The finished map is returned to the static field initializer and is not changed
        // afterwards by any code in this class.
        return map;
    }

    /// <summary>
    /// Static field initializers run top to bottom, so this call sees PortugueseRows already filled
    /// only because that field is declared earlier. Moving this line above the row table would hand
    /// a null array to CreatePortugueseMap and break type initialization.
    /// </summary>
    private static readonly Dictionary<string, Entry> PortugueseByReference = CreatePortugueseMap();

    /// <summary>
    /// Reports whether the verse for the given day would be rendered in Spanish. It selects the
    /// day's pool entry with the same EntryFor that For uses, so both always agree on which passage
    /// is meant. It checks only the Spanish condition: UsingSpanish is set, the lookup succeeds,
    /// and both strings are non-blank. It does not consult the Portuguese or Korean flags that
    /// Display checks before Spanish.
    /// </summary>
    public static bool UsesSpanish(DateTime day)
    {
        // The out value is discarded, because callers only need the yes or no answer, not the
        // rendering itself.
        return TrySpanish(EntryFor(day), out _);
    }

    /// <summary>
    /// Chooses the rendering to show for a pool entry, in a fixed order of precedence: Portuguese,
    /// then Korean, then Spanish, then the English entry unchanged. Format is its caller, so every
    /// formatted string goes through this order. The result is always a complete Entry, never
    /// default, because each branch either returns an accepted rendering or the entry it was given.
    /// </summary>
    private static Entry Display(Entry entry)
    {
        // Portuguese is checked first, and when UsingPortuguese is set the result comes entirely
        // from Localized. Korean and Spanish are then never tried, even for a reference that has
        // no Portuguese row, and such an entry appears in English.
        if (AppLanguage.UsingPortuguese)
        {
            // Localized checks UsingPortuguese again, looks up the English Reference in the map,
            // and accepts the row only if its Text is non-blank; the Portuguese Reference is not
            // checked. For example, "Psalm 23:1" maps to the text "O Senhor é o meu pastor; nada
            // me faltará." with reference "Salmos 23:1", while an unmapped reference returns the
            // English entry as it came in.
            return Localized(entry);
        }

        // TryKorean returns false at once when UsingKorean is off, so this branch costs only a
        // flag check for users of other languages. It succeeds only with a rendering whose text
        // and reference are both non-blank.
        if (TryKorean(entry, out var korean))
        {
            // The Korean rendering has passed the lookup and both blank checks inside TryKorean,
            // so it can be shown as it is.
            return korean;
        }

        // Spanish is the last translation tried. When it fails, because the flag is off, the
        // reference is unmapped or a field is blank, the original English entry is returned with
        // its English text and reference.
        return TrySpanish(entry, out var spanish) ? spanish : entry;
    }

    /// <summary>
    /// Reports whether the day's verse would be rendered in Korean, by running TryKorean on the
    /// same entry that EntryFor gives For. It returns true exactly when UsingKorean is set and the
    /// lookup yields non-blank text and reference. Like UsesSpanish, it does not check the
    /// Portuguese flag, which Display consults first.
    /// </summary>
    public static bool UsesKorean(DateTime day)
    {
        // Only the success flag is needed, so the Korean rendering is discarded.
        return TryKorean(EntryFor(day), out _);
    }

    /// <summary>
    /// Try-pattern wrapper around the Korean lookup: the return value says whether the out entry
    /// may be displayed. It combines the language gate, the external lookup by English reference,
    /// and a check that both fields hold visible text. Callers read the out value only when this
    /// returns true.
    /// </summary>
    private static bool TryKorean(Entry entry, out Entry korean)
    {
        // An out parameter must be assigned before any return, including the early one. default
        // gives an Entry with null Text and Reference, which callers never display because the
        // method returns false on that path.
        korean = default;
        // The language gate runs before the lookup, so VerseOfTheDayKorean.TryGet is never called
        // while the interface is not Korean, and a Korean rendering cannot leak into another
        // language.
        if (!AppLanguage.UsingKorean)
        {
            // Returning false here leaves korean at its default value; Display then moves on to
            // the Spanish attempt.
            return false;
        }

        // The && operators short-circuit, so the blank checks run only after TryGet reports
        // success and has filled korean. A rendering counts only when both Text and Reference are
        // non-null and hold more than whitespace. If the lookup succeeds but either field is
        // blank, the method returns false even though korean holds that blank entry, and Display
        // ignores it.
        return VerseOfTheDayKorean.TryGet(entry.Reference, out korean)
            && !string.IsNullOrWhiteSpace(korean.Text)
            && !string.IsNullOrWhiteSpace(korean.Reference);
    }

    /// <summary>
    /// Spanish counterpart of TryKorean, with the same contract: it returns true only for a
    /// rendering that can be shown, and it is used both by Display and by UsesSpanish. Because
    /// Display reaches it only after the Portuguese and Korean checks, its result affects the
    /// formatted verse only when those two did not apply.
    /// </summary>
    private static bool TrySpanish(Entry entry, out Entry spanish)
    {
        // The out value starts as default so that the early return below is legal; its null fields
        // are never read when the result is false.
        spanish = default;
        // When the interface is not Spanish, the lookup is skipped entirely and the English entry
        // stays in effect unless an earlier language applied.
        if (!AppLanguage.UsingSpanish)
        {
            // Returning false at this point means VerseOfTheDaySpanish.TryGet is never consulted
            // for other languages.
            return false;
        }

        // Spanish is accepted only when the lookup succeeds and both the translated text and the
        // translated reference are non-blank. Short-circuiting keeps the IsNullOrWhiteSpace checks
        // from running on a value the lookup did not report as found. A partial rendering, for
        // example text without a reference, is rejected, and the English entry is kept.
        return VerseOfTheDaySpanish.TryGet(entry.Reference, out spanish)
            && !string.IsNullOrWhiteSpace(spanish.Text)
            && !string.IsNullOrWhiteSpace(spanish.Reference);
    }

    /// <summary>
    /// Maps a calendar day to a pool entry by counting whole days from a fixed epoch and wrapping
    /// that count into the array's range. The same date always gives the same entry, and each
    /// following day moves one slot forward, returning to index 0 after Entries.Length days. For,
    /// UsesKorean and UsesSpanish all select their entry here, so they always refer to the same
    /// passage.
    /// </summary>
    private static Entry EntryFor(DateTime day)
    {
        // day.Date drops the time of day, so every moment of one date gives the same offset.
        // Subtracting two midnight values gives a TimeSpan of whole days, so TotalDays is integral
        // and the int cast loses nothing. DateTime subtraction ignores Kind, so the date is used
        // as given without time zone conversion. Dates before the epoch give a negative offset.
        var offset = (int)(day.Date - new DateTime(2000, 1, 1)).TotalDays;
        // The remainder keeps the sign of the dividend in C#, so i falls between -(Length-1) and
        // Length-1. For example, an offset of Length + 3 gives index 3, the same as an offset of
        // 3. An empty pool would make this line throw DivideByZeroException.
        var i = offset % Entries.Length;
        // A negative remainder means the day comes before the epoch, and it has to be moved into
        // the array's range before indexing.
        if (i < 0)
        {
            // Adding the length once is enough, because the remainder is never below -(Length-1).
            // For example, an offset of -1 gives -1, then Length-1, the last entry, so the
            // rotation continues smoothly backwards across the epoch, while an offset of -Length
            // gives 0 and skips this branch.
            i += Entries.Length;
        }
        // i now lies between 0 and Length-1, so the index is always valid and the English pool
        // entry is returned without localization.
        return Entries[i];
    }

    /// <summary>Plain-text form of the slide: quoted text, reference.</summary>
    public static string Format(Entry entry)
    {
        // Localization happens here, not in EntryFor, so Format translates any English entry it
        // receives, including entries taken from All for previews. An entry that is already
        // translated passes through unchanged, because its translated reference is not a key in
        // the Portuguese map.
        var displayed = Display(entry);
        return "“" + displayed.Text + "” — " + displayed.Reference;
    }
}
