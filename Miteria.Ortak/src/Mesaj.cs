/*
 * Defines the binary wire format: each message is a u16 type code followed by its fields. Paketle
 * writes the code from Tur and then calls the subclass's Alanlar. Coz reads the code, hands the
 * reader to that type's static Oku, and rejects unknown codes and leftover bytes. Alanlar and Oku
 * must write and read the same fields in the same order, and a new message type needs Tur,
 * Alanlar, Oku and a case in Coz. HareketYaz and HareketOku give every message that carries
 * movement one shared layout.
 */
namespace Miteria.Ortak
{
    /// <summary>
    /// İkili mesaj çerçevelemesi: tür (u16) + alanlar.
    /// </summary>

    public abstract class Mesaj
    {
        /// <summary>
        /// Type code that Paketle writes first and Coz uses to choose the reader.
        /// </summary>
        public abstract MesajTuru Tur { get; }

        /// <summary>
        /// Writes the fields that follow the type code. The order must match the type's Oku
        /// exactly, because Oku reads them back by position.
        /// </summary>
        protected abstract void Alanlar(PaketYazici y);

        /// <summary>Çerçeve gövdesi: tür + alanlar. Taşıma katmanı kullanır.</summary>
        public byte[] Paketle()
        {
            var y = new PaketYazici(64);
            // The code must come first because Coz reads it before anything else to choose the
            // reader.
            y.U16((ushort)Tur);
            Alanlar(y);
            return y.Dizi();
        }

        /// <summary>
        /// Decodes one frame of uzunluk bytes starting at offset 0 of veri. Throws PaketHatasi for
        /// a type code with no case here, and also when the chosen reader leaves bytes unread. A
        /// frame that does not match its type's layout is therefore refused rather than partly
        /// used.
        /// </summary>
        public static Mesaj Coz(byte[] veri, int uzunluk)
        {
            var o = new PaketOkuyucu(veri, 0, uzunluk);
            var tur = (MesajTuru)o.U16();
            Mesaj m;
            switch (tur)
            {
                case MesajTuru.Giris: m = GirisMesaji.Oku(o); break;
                case MesajTuru.HareketEt: m = HareketEtMesaji.Oku(o); break;
                case MesajTuru.Ping: m = PingMesaji.Oku(o); break;
                case MesajTuru.HedefSec: m = HedefSecMesaji.Oku(o); break;
                case MesajTuru.Saldir: m = SaldirMesaji.Oku(o); break;
                case MesajTuru.YetenekKullan: m = YetenekKullanMesaji.Oku(o); break;
                // KapiAtla and HangarIstegi carry no fields, so they are built directly without
                // reading anything.
                case MesajTuru.KapiAtla: m = new KapiAtlaMesaji(); break;
                case MesajTuru.Kayit: m = KayitMesaji.Oku(o); break;
                case MesajTuru.HangarIstegi: m = new HangarIstegiMesaji(); break;
                case MesajTuru.HangarIslemi: m = HangarIslemiMesaji.Oku(o); break;
                case MesajTuru.HangarDurumu: m = HangarDurumuMesaji.Oku(o); break;
                case MesajTuru.IslemSonucu: m = IslemSonucuMesaji.Oku(o); break;
                case MesajTuru.MadenKazma: m = MadenKazmaMesaji.Oku(o); break;
                case MesajTuru.SohbetGonder: m = SohbetGonderMesaji.Oku(o); break;
                case MesajTuru.GrupIslemi: m = GrupIslemiMesaji.Oku(o); break;
                case MesajTuru.KlanIslemi: m = KlanIslemiMesaji.Oku(o); break;
                case MesajTuru.SohbetMesaji: m = SohbetMesaji.Oku(o); break;
                case MesajTuru.GrupDurumu: m = GrupDurumuMesaji.Oku(o); break;
                case MesajTuru.Davet: m = DavetMesaji.Oku(o); break;
                case MesajTuru.KlanDurumu: m = KlanDurumuMesaji.Oku(o); break;
                case MesajTuru.SiralamaIstegi: m = SiralamaIstegiMesaji.Oku(o); break;
                case MesajTuru.Siralama: m = SiralamaMesaji.Oku(o); break;
                case MesajTuru.YarikDurumu: m = YarikDurumuMesaji.Oku(o); break;
                case MesajTuru.EtkinlikDurumu: m = EtkinlikDurumuMesaji.Oku(o); break;
                case MesajTuru.KuponKullan: m = KuponKullanMesaji.Oku(o); break;
                case MesajTuru.SiparisOlustur: m = SiparisOlusturMesaji.Oku(o); break;
                case MesajTuru.SiparisYaniti: m = SiparisYanitiMesaji.Oku(o); break;
                case MesajTuru.HesapIslemi: m = HesapIslemiMesaji.Oku(o); break;
                case MesajTuru.HesapDurumu: m = HesapDurumuMesaji.Oku(o); break;
                case MesajTuru.ArkadasIslemi: m = ArkadasIslemiMesaji.Oku(o); break;
                case MesajTuru.MagazaMakbuz: m = MagazaMakbuzMesaji.Oku(o); break;
                case MesajTuru.SosyalGiris: m = SosyalGirisMesaji.Oku(o); break;
                case MesajTuru.SosyalKayit: m = SosyalKayitMesaji.Oku(o); break;
                case MesajTuru.SosyalYanit: m = SosyalYanitMesaji.Oku(o); break;
                case MesajTuru.SosyalDurumu: m = SosyalDurumuMesaji.Oku(o); break;
                case MesajTuru.EngelIslemi: m = EngelIslemiMesaji.Oku(o); break;
                case MesajTuru.Sikayet: m = SikayetMesaji.Oku(o); break;
                case MesajTuru.EngelDurumu: m = EngelDurumuMesaji.Oku(o); break;
                case MesajTuru.MakbuzYaniti: m = MakbuzYanitiMesaji.Oku(o); break;
                case MesajTuru.ArkadasDurumu: m = ArkadasDurumuMesaji.Oku(o); break;
                case MesajTuru.GirisYaniti: m = GirisYanitiMesaji.Oku(o); break;
                case MesajTuru.NesneDogdu: m = NesneDogduMesaji.Oku(o); break;
                case MesajTuru.NesneSilindi: m = NesneSilindiMesaji.Oku(o); break;
                case MesajTuru.NesneHareket: m = NesneHareketMesaji.Oku(o); break;
                case MesajTuru.Pong: m = PongMesaji.Oku(o); break;
                case MesajTuru.DurumToplu: m = DurumTopluMesaji.Oku(o); break;
                case MesajTuru.Atis: m = AtisMesaji.Oku(o); break;
                case MesajTuru.Oldu: m = OlduMesaji.Oku(o); break;
                case MesajTuru.OyuncuBilgisi: m = OyuncuBilgisiMesaji.Oku(o); break;
                case MesajTuru.KilitDurumu: m = KilitDurumuMesaji.Oku(o); break;
                case MesajTuru.YetenekDurumu: m = YetenekDurumuMesaji.Oku(o); break;
                case MesajTuru.Bildirim: m = BildirimMesaji.Oku(o); break;
                case MesajTuru.YenidenDogus: m = YenidenDogusMesaji.Oku(o); break;
                case MesajTuru.Efekt: m = EfektMesaji.Oku(o); break;
                case MesajTuru.HaritaYukle: m = HaritaYukleMesaji.Oku(o); break;
                case MesajTuru.Icerik: m = IcerikMesaji.Oku(o); break;
                case MesajTuru.EtkinlikListesi: m = EtkinlikListesiMesaji.Oku(o); break;
                case MesajTuru.MuhimmatKullan: m = MuhimmatKullanMesaji.Oku(o); break;
                case MesajTuru.MuhimmatDurumu: m = MuhimmatDurumuMesaji.Oku(o); break;
                case MesajTuru.SunucuKapaniyor: m = SunucuKapaniyorMesaji.Oku(o); break;
                case MesajTuru.GalaksiDurumu: m = GalaksiDurumuMesaji.Oku(o); break;
                case MesajTuru.UlcaDurumu: m = UlcaDurumuMesaji.Oku(o); break;
                case MesajTuru.SiraDurumu: m = SiraDurumuMesaji.Oku(o); break;
                // The cast back to ushort puts the raw code into the error text even when it
                // matches no named MesajTuru value.
                default: throw new PaketHatasi("bilinmeyen mesaj türü " + (ushort)tur);
            }
            // Bytes left after the reader finishes mean the frame is longer than this type's
            // layout, for example when a sender writes an extra field.
            if (o.Kalan != 0) throw new PaketHatasi("paket sonunda fazla bayt: " + tur);
            return m;
        }

        /// <summary>
        /// Shared movement layout: start X and Y, target X and Y and speed as I32, then the start
        /// time as I64. HareketOku reads them in exactly this order.
        /// </summary>
        protected static void HareketYaz(PaketYazici y, HareketDurumu h)
        {
            y.I32(h.BaslX); y.I32(h.BaslY); y.I32(h.HedefX); y.I32(h.HedefY);
            y.I32(h.Hiz); y.I64(h.BaslangicMs);
        }
        /// <summary>
        /// Mirror of HareketYaz, used by the NesneDogdu and NesneHareket readers.
        /// </summary>
        protected static HareketDurumu HareketOku(PaketOkuyucu o)
        {
            return new HareketDurumu
            {
                BaslX = o.I32(), BaslY = o.I32(), HedefX = o.I32(), HedefY = o.I32(),
                Hiz = o.I32(), BaslangicMs = o.I64()
            };
        }
    }

    /// <summary>
    /// Login request. The fields go out in declaration order, and Oku passes limits of 64, 256 and
    /// 128 to Dizgi for Ad, Parola and Belirtec.
    /// </summary>
    public sealed class GirisMesaji : Mesaj
    {
        public ushort Surum;
        public string Ad;
        /// <summary>
        /// Parola and Belirtec default to empty strings, so a message that fills only one of them
        /// still holds a non-null value for the other.
        /// </summary>
        public string Parola = "";
        public string Belirtec = ""; // Yeniden bağlanmada parola yerine

        public override MesajTuru Tur => MesajTuru.Giris;
        protected override void Alanlar(PaketYazici y)
        {
            y.U16(Surum); y.Dizgi(Ad); y.Dizgi(Parola); y.Dizgi(Belirtec);
        }
        public static GirisMesaji Oku(PaketOkuyucu o) => new GirisMesaji
        {
            Surum = o.U16(),
            Ad = o.Dizgi(64),
            Parola = o.Dizgi(256),
            Belirtec = o.Dizgi(128)
        };
    }

    /// <summary>
    /// Registration request: the same layout as GirisMesaji up to Parola, then the Taraf byte and
    /// Eposta read with a limit of 128.
    /// </summary>
    public sealed class KayitMesaji : Mesaj
    {
        public ushort Surum;
        public string Ad;
        public string Parola = "";
        public byte Taraf;
        public string Eposta = "";

        public override MesajTuru Tur => MesajTuru.Kayit;
        protected override void Alanlar(PaketYazici y)
        {
            // A null Eposta is written as an empty string.
            y.U16(Surum); y.Dizgi(Ad); y.Dizgi(Parola); y.U8(Taraf); y.Dizgi(Eposta ?? "");
        }
        public static KayitMesaji Oku(PaketOkuyucu o) => new KayitMesaji
        {
            Surum = o.U16(),
            Ad = o.Dizgi(64),
            Parola = o.Dizgi(256),
            Taraf = o.U8(),
            Eposta = o.Dizgi(128)
        };
    }

    /// <summary>
    /// Movement target as two I32 coordinates, written X then Y.
    /// </summary>
    public sealed class HareketEtMesaji : Mesaj
    {
        public int X, Y;

        public override MesajTuru Tur => MesajTuru.HareketEt;
        protected override void Alanlar(PaketYazici y)
        {
            y.I32(X);
            y.I32(Y);
        }
        public static HareketEtMesaji Oku(PaketOkuyucu o) => new HareketEtMesaji
        {
            X = o.I32(),
            Y = o.I32()
        };
    }

    public sealed class PingMesaji : Mesaj
    {
        /// <summary>
        /// Client clock value sent as an unsigned 32-bit number. PongMesaji has a field of the same
        /// name and type.
        /// </summary>
        public uint IstemciMs;

        public override MesajTuru Tur => MesajTuru.Ping;
        protected override void Alanlar(PaketYazici y) { y.U32(IstemciMs); }
        public static PingMesaji Oku(PaketOkuyucu o) => new PingMesaji { IstemciMs = o.U32() };
    }

    /// <summary>
    /// Target selection by object Id, sent as one I32.
    /// </summary>
    public sealed class HedefSecMesaji : Mesaj
    {
        public int Id; // 0 = seçimi kaldır

        public override MesajTuru Tur => MesajTuru.HedefSec;
        protected override void Alanlar(PaketYazici y) { y.I32(Id); }
        public static HedefSecMesaji Oku(PaketOkuyucu o) => new HedefSecMesaji { Id = o.I32() };
    }

    /// <summary>
    /// Attack on or off, sent as one bool.
    /// </summary>
    public sealed class SaldirMesaji : Mesaj
    {
        public bool Acik;

        public override MesajTuru Tur => MesajTuru.Saldir;
        protected override void Alanlar(PaketYazici y) { y.Bool(Acik); }
        public static SaldirMesaji Oku(PaketOkuyucu o) => new SaldirMesaji { Acik = o.Bool() };
    }

    public sealed class YetenekKullanMesaji : Mesaj
    {
        public Yetenek No;

        public override MesajTuru Tur => MesajTuru.YetenekKullan;
        /// <summary>
        /// The ability goes out as one byte through U8, and Oku casts that byte back to Yetenek.
        /// </summary>
        protected override void Alanlar(PaketYazici y) { y.U8((byte)No); }
        public static YetenekKullanMesaji Oku(PaketOkuyucu o) => new YetenekKullanMesaji { No = (Yetenek)o.U8() };
    }

    /// <summary>
    /// Carries no fields, so its frame is just the type code and it has no Oku.
    /// </summary>
    public sealed class KapiAtlaMesaji : Mesaj
    {
        public override MesajTuru Tur => MesajTuru.KapiAtla;
        protected override void Alanlar(PaketYazici y) { }
    }

    /// <summary>
    /// Login reply: error code as a byte, then the player's Id, Taraf, server time, name and token,
    /// in that order. Oku reads Ad with limit 64 and Belirtec with 128.
    /// </summary>
    public sealed class GirisYanitiMesaji : Mesaj
    {
        public GirisHatasi Hata;
        public int BenimId;
        public byte Taraf;
        public long SunucuMs;
        /// <summary>
        /// Ad and Belirtec default to empty strings.
        /// </summary>
        public string Ad = "";
        public string Belirtec = "";

        public override MesajTuru Tur => MesajTuru.GirisYaniti;
        protected override void Alanlar(PaketYazici y)
        {
            y.U8((byte)Hata);
            y.I32(BenimId);
            y.U8(Taraf);
            y.I64(SunucuMs);
            y.Dizgi(Ad);
            y.Dizgi(Belirtec);
        }
        public static GirisYanitiMesaji Oku(PaketOkuyucu o) => new GirisYanitiMesaji
        {
            Hata = (GirisHatasi)o.U8(),
            BenimId = o.I32(),
            Taraf = o.U8(),
            SunucuMs = o.I64(),
            Ad = o.Dizgi(64),
            Belirtec = o.Dizgi(128)
        };
    }

    /// <summary>
    /// Tells the receiver which map to load, by a single I32 number.
    /// </summary>
    public sealed class HaritaYukleMesaji : Mesaj
    {
        public int HaritaNo;

        public override MesajTuru Tur => MesajTuru.HaritaYukle;
        protected override void Alanlar(PaketYazici y) { y.I32(HaritaNo); }
        public static HaritaYukleMesaji Oku(PaketOkuyucu o) => new HaritaYukleMesaji
        {
            HaritaNo = o.I32()
        };
    }

    /// <summary>
    /// Spawn message carrying an object's identity, hull and shield values, movement, escort and
    /// formation bytes, clan tag and three colour numbers.
    /// </summary>
    public sealed class NesneDogduMesaji : Mesaj
    {
        public int Id;
        public NesneTuru NesneTuru;
        public ushort Sinif;
        public byte Taraf;
        public byte Seviye;
        public string Ad;
        public string KlanEtiketi = "";
        public int Govde, MaxGovde, Kalkan, MaxKalkan;
        public HareketDurumu Hareket;
        public byte Eslikci;
        public byte Dizilim;
        public ushort Boya, LazerRengi, IzRengi;
        public bool Oncu;       // Öncü Üyelik — adında Öncü yıldızı

        public override MesajTuru Tur => MesajTuru.NesneDogdu;
        /// <summary>
        /// The wire order differs from the declaration order: KlanEtiketi goes after Dizilim rather
        /// than next to Ad, and Oncu comes last. Oku follows the same wire order, so both must
        /// change together.
        /// </summary>
        protected override void Alanlar(PaketYazici y)
        {
            y.I32(Id);
            y.U8((byte)NesneTuru);
            y.U16(Sinif);
            y.U8(Taraf);
            y.U8(Seviye);
            y.Dizgi(Ad);
            y.I32(Govde); y.I32(MaxGovde); y.I32(Kalkan); y.I32(MaxKalkan);
            HareketYaz(y, Hareket);
            y.U8(Eslikci);
            y.U8(Dizilim);
            y.Dizgi(KlanEtiketi);
            y.U16(Boya); y.U16(LazerRengi); y.U16(IzRengi);
            y.Bool(Oncu);
        }
        /// <summary>
        /// Ad is read with limit 64 and KlanEtiketi with limit 16; the other fields are fixed-size
        /// numbers and flags.
        /// </summary>
        public static NesneDogduMesaji Oku(PaketOkuyucu o) => new NesneDogduMesaji
        {
            Id = o.I32(),
            NesneTuru = (NesneTuru)o.U8(),
            Sinif = o.U16(),
            Taraf = o.U8(),
            Seviye = o.U8(),
            Ad = o.Dizgi(64),
            Govde = o.I32(), MaxGovde = o.I32(), Kalkan = o.I32(), MaxKalkan = o.I32(),
            Hareket = HareketOku(o),
            Eslikci = o.U8(),
            Dizilim = o.U8(),
            KlanEtiketi = o.Dizgi(16),
            Boya = o.U16(), LazerRengi = o.U16(), IzRengi = o.U16(),
            Oncu = o.Bool()
        };
    }

    /// <summary>
    /// Removal notice carrying only the object's Id.
    /// </summary>
    public sealed class NesneSilindiMesaji : Mesaj
    {
        public int Id;

        public override MesajTuru Tur => MesajTuru.NesneSilindi;
        protected override void Alanlar(PaketYazici y) { y.I32(Id); }
        public static NesneSilindiMesaji Oku(PaketOkuyucu o) => new NesneSilindiMesaji { Id = o.I32() };
    }

    /// <summary>
    /// Movement update: the object Id followed by the shared HareketYaz layout.
    /// </summary>
    public sealed class NesneHareketMesaji : Mesaj
    {
        public int Id;
        public HareketDurumu Hareket;

        public override MesajTuru Tur => MesajTuru.NesneHareket;
        protected override void Alanlar(PaketYazici y) { y.I32(Id); HareketYaz(y, Hareket); }
        public static NesneHareketMesaji Oku(PaketOkuyucu o) => new NesneHareketMesaji
        {
            Id = o.I32(),
            Hareket = HareketOku(o)
        };
    }

    /// <summary>
    /// Ping reply: a client time field of the same type as PingMesaji.IstemciMs, followed by the
    /// server time as I64.
    /// </summary>
    public sealed class PongMesaji : Mesaj
    {
        public uint IstemciMs;
        public long SunucuMs;

        public override MesajTuru Tur => MesajTuru.Pong;
        protected override void Alanlar(PaketYazici y) { y.U32(IstemciMs); y.I64(SunucuMs); }
        public static PongMesaji Oku(PaketOkuyucu o) => new PongMesaji
        {
            IstemciMs = o.U32(),
            SunucuMs = o.I64()
        };
    }

    /// <summary>Bir nesnenin gövde ve kalkan durumu.</summary>
    public struct DurumKaydi
    {
        /// <summary>
        /// Plain value holder pairing an object Id with its hull and shield values; the constructor
        /// sets all three.
        /// </summary>
        public int Id, Govde, Kalkan;
        public DurumKaydi(int id, int govde, int kalkan) { Id = id; Govde = govde; Kalkan = kalkan; }
    }
}
