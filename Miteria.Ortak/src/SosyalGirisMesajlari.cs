/*
 * Defines the social sign-in messages: a sign-in or linking request, a registration with a pending
 * identity, the server's result, and a summary of the sign-in methods linked to an account. Both
 * client requests lead with a 16-bit Surum, so the reader gets it before any other field. Every
 * string is written with a fallback to empty when null, and each Oku reads fields in exactly the
 * written order.
 */
namespace Miteria.Ortak;

/// <summary>İstemci→sunucu: sosyal sağlayıcı ile giriş / bağlama.</summary>
public sealed class SosyalGirisMesaji : Mesaj
{
    public ushort Surum;
    public SosyalAmac Amac;
    public SosyalSaglayici Saglayici;
    public SosyalIstemci Istemci;
    public string IdJetonu = "";
    public string Kod = "";
    public string KodDogrulayici = "";
    public string Yonlendirme = "";
    public string Nonce = "";

    public override MesajTuru Tur => MesajTuru.SosyalGiris;

    protected override void Alanlar(PaketYazici y)
    {
        // Three one-byte enums follow Surum, then five strings. All five strings are always
        // written, and any that are unset are sent empty.
        y.U16(Surum); y.U8((byte)Amac); y.U8((byte)Saglayici); y.U8((byte)Istemci);
        y.Dizgi(IdJetonu ?? ""); y.Dizgi(Kod ?? ""); y.Dizgi(KodDogrulayici ?? "");
        y.Dizgi(Yonlendirme ?? ""); y.Dizgi(Nonce ?? "");
    }

    /// <summary>
    /// IdJetonu is read with limit 3200, the largest in this message, followed by Kod at 512,
    /// KodDogrulayici at 128, Yonlendirme at 256 and Nonce at 128.
    /// </summary>
    public static SosyalGirisMesaji Oku(PaketOkuyucu o) => new()
    {
        Surum = o.U16(), Amac = (SosyalAmac)o.U8(), Saglayici = (SosyalSaglayici)o.U8(), Istemci = (SosyalIstemci)o.U8(),
        IdJetonu = o.Dizgi(3200), Kod = o.Dizgi(512), KodDogrulayici = o.Dizgi(128),
        Yonlendirme = o.Dizgi(256), Nonce = o.Dizgi(128),
    };
}

/// <summary>İstemci→sunucu: bekleyen sosyal kimlikle yeni hesap kaydı.</summary>
public sealed class SosyalKayitMesaji : Mesaj
{
    public ushort Surum;
    public string BekleyenKimlik = "";
    public string Ad = "";
    public byte Taraf;

    public override MesajTuru Tur => MesajTuru.SosyalKayit;

    protected override void Alanlar(PaketYazici y)
    { y.U16(Surum); y.Dizgi(BekleyenKimlik ?? ""); y.Dizgi(Ad ?? ""); y.U8(Taraf); }

    /// <summary>
    /// BekleyenKimlik is read with limit 64, the same as in SosyalYanitMesaji. Taraf is one raw
    /// byte.
    /// </summary>
    public static SosyalKayitMesaji Oku(PaketOkuyucu o) => new()
    { Surum = o.U16(), BekleyenKimlik = o.Dizgi(64), Ad = o.Dizgi(64), Taraf = o.U8() };
}

/// <summary>Sunucu→istemci: sosyal giriş/kayıt sonucu.</summary>
public sealed class SosyalYanitMesaji : Mesaj
{
    public SosyalYanitDurumu Durum;
    public SosyalSaglayici Saglayici;
    public string BekleyenKimlik = "";
    public string OnerilenAd = "";
    public string Eposta = "";
    public string Metin = "";

    public override MesajTuru Tur => MesajTuru.SosyalYanit;

    protected override void Alanlar(PaketYazici y)
    {
        y.U8((byte)Durum); y.U8((byte)Saglayici); y.Dizgi(BekleyenKimlik ?? "");
        y.Dizgi(OnerilenAd ?? ""); y.Dizgi(Eposta ?? ""); y.Dizgi(Metin ?? "");
    }

    public static SosyalYanitMesaji Oku(PaketOkuyucu o) => new()
    {
        Durum = (SosyalYanitDurumu)o.U8(), Saglayici = (SosyalSaglayici)o.U8(), BekleyenKimlik = o.Dizgi(64),
        OnerilenAd = o.Dizgi(64), Eposta = o.Dizgi(128), Metin = o.Dizgi(512),
    };
}

/// <summary>Sunucu→istemci: hesaba bağlı giriş yöntemleri.</summary>
public sealed class SosyalDurumuMesaji : Mesaj
{
    public bool ParolaVar;
    public bool Google;
    public string GoogleEposta = "";
    public bool Apple;
    public string AppleEposta = "";

    public override MesajTuru Tur => MesajTuru.SosyalDurumu;

    protected override void Alanlar(PaketYazici y)
    {
        // Each provider is a flag followed by its e-mail string, and the e-mail is written even
        // when the flag is false. Both e-mails are read with limit 128.
        y.Bool(ParolaVar); y.Bool(Google); y.Dizgi(GoogleEposta ?? ""); y.Bool(Apple); y.Dizgi(AppleEposta ?? "");
    }

    public static SosyalDurumuMesaji Oku(PaketOkuyucu o) => new()
    {
        ParolaVar = o.Bool(), Google = o.Bool(), GoogleEposta = o.Dizgi(128), Apple = o.Bool(), AppleEposta = o.Dizgi(128),
    };
}
