using System;
using System.Text;

namespace Miteria.Ortak;

/// <summary>
/// Çerçeve yazıcısı. Sabit genişlikli alanlar küçük uçlu (little-endian) yazılır; Bool bir bayttır;
/// bir dizgi, UTF-8 baytlarının sayısını veren bir U16 ile başlar.
/// </summary>
public sealed class PaketYazici
{
    private byte[] _b;
    private int _n;

    public PaketYazici(int kapasite) { _b = new byte[Math.Max(16, kapasite)]; }

    private void Yer(int k)
    {
        if (_n + k <= _b.Length) return;
        Array.Resize(ref _b, Math.Max(_b.Length * 2, _n + k));
    }

    private void Sayi(ulong v, int k)
    {
        Yer(k);
        for (int i = 0; i < k; i++) _b[_n++] = (byte)(v >> (8 * i));
    }

    public void U8(byte v) => Sayi(v, 1);
    public void U16(ushort v) => Sayi(v, 2);
    public void U32(uint v) => Sayi(v, 4);
    public void I32(int v) => Sayi((uint)v, 4);
    public void I64(long v) => Sayi((ulong)v, 8);
    public void Bool(bool v) => Sayi(v ? 1UL : 0UL, 1);

    /// <summary>A null string is written as empty; more than 65535 UTF-8 bytes can't be framed.</summary>
    public void Dizgi(string v)
    {
        byte[] d = Encoding.UTF8.GetBytes(v ?? "");
        if (d.Length > ushort.MaxValue) throw new PaketHatasi("dizgi çok uzun: " + d.Length + " bayt");
        U16((ushort)d.Length);
        Yer(d.Length);
        Buffer.BlockCopy(d, 0, _b, _n, d.Length);
        _n += d.Length;
    }

    /// <summary>Yazılan baytların kopyası: tek bir çerçeve.</summary>
    public byte[] Dizi()
    {
        var r = new byte[_n];
        Buffer.BlockCopy(_b, 0, r, 0, _n);
        return r;
    }
}

/// <summary>
/// Çerçeve okuyucusu; <see cref="PaketYazici"/> ne yazdıysa aynı sırayla okur. Eksik bayt ya da
/// sınırını aşan bir dizgi <see cref="PaketHatasi"/> atar, başka bir hata değil.
/// </summary>
public sealed class PaketOkuyucu
{
    private readonly byte[] _b;
    private int _i;
    private readonly int _son;

    /// <summary>Reads uzunluk bytes of veri starting at baslangic.</summary>
    public PaketOkuyucu(byte[] veri, int baslangic, int uzunluk)
    {
        if (veri == null || baslangic < 0 || uzunluk < 0 || baslangic + uzunluk > veri.Length)
            throw new PaketHatasi("geçersiz çerçeve sınırı");
        _b = veri;
        _i = baslangic;
        _son = baslangic + uzunluk;
    }

    /// <summary>Okunmamış bayt sayısı.</summary>
    public int Kalan => _son - _i;

    private ulong Sayi(int k)
    {
        if (Kalan < k) throw new PaketHatasi("paket kısa: " + k + " bayt beklenirken " + Kalan + " kaldı");
        ulong v = 0;
        for (int i = 0; i < k; i++) v |= (ulong)_b[_i++] << (8 * i);
        return v;
    }

    public byte U8() => (byte)Sayi(1);
    public ushort U16() => (ushort)Sayi(2);
    public uint U32() => (uint)Sayi(4);
    public int I32() => (int)(uint)Sayi(4);
    public long I64() => (long)Sayi(8);
    public bool Bool() => Sayi(1) != 0;

    /// <summary>enCok: the most characters the field may hold; a longer string is refused.</summary>
    public string Dizgi(int enCok)
    {
        int n = U16();
        if (Kalan < n) throw new PaketHatasi("paket kısa: dizgi " + n + " bayt, " + Kalan + " kaldı");
        string s;
        try { s = new UTF8Encoding(false, true).GetString(_b, _i, n); }
        catch (ArgumentException) { throw new PaketHatasi("dizgi UTF-8 değil"); }
        _i += n;
        if (s.Length > enCok) throw new PaketHatasi("dizgi sınırı aşıyor: " + s.Length + " > " + enCok);
        return s;
    }
}

/// <summary>Çözülemeyen bir çerçeve: kısa, fazla baytlı, bilinmeyen türde ya da sınır dışı.</summary>
public sealed class PaketHatasi : Exception
{
    public PaketHatasi(string mesaj) : base(mesaj) { }
}
