using System;
using System.Runtime.InteropServices;

namespace MODI {

    // Enums
    [TypeIdentifier("a5ededf4-2bbc-45f3-822b-e60c278a1a79", "MODI.MiLANGUAGES")]
    public enum MiLANGUAGES {
        miLANG_CHINESE_SIMPLIFIED = 0x0804,
        miLANG_CHINESE_TRADITIONAL = 0x0404,
        miLANG_CZECH = 5,
        miLANG_DANISH = 6,
        miLANG_DUTCH = 0x13,
        miLANG_ENGLISH = 9,
        miLANG_FINNISH = 11,
        miLANG_FRENCH = 12,
        miLANG_GERMAN = 7,
        miLANG_GREEK = 8,
        miLANG_HUNGARIAN = 14,
        miLANG_ITALIAN = 0x10,
        miLANG_JAPANESE = 0x11,
        miLANG_KOREAN = 0x12,
        miLANG_NORWEGIAN = 20,
        miLANG_POLISH = 0x15,
        miLANG_PORTUGUESE = 0x16,
        miLANG_RUSSIAN = 0x19,
        miLANG_SPANISH = 10,
        miLANG_SWEDISH = 0x1d,
        miLANG_SYSDEFAULT = 0x800,
        miLANG_TURKISH = 0x1f
    }

    // Interfaces

    [Guid("D4073843-A58A-469A-A8E2-CFF3FF77EE4E"), TypeIdentifier]
    [ComImport]
    public interface IDocument {
        [DispId(3)]
        void Close([In] bool SaveChanges = false);
        [DispId(5)]
        Images Images { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(8)]
        void Create([In, MarshalAs(UnmanagedType.BStr)] string FileOpen = "");
    }

    [ComImport, TypeIdentifier, Guid("AC0D48A6-886D-4EB5-A8A1-093D60B9A84A")]
    public interface IImage {
        [DispId(1)]
        Layout Layout { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(2)]
        int PixelWidth { get; }
        [DispId(3)]
        int PixelHeight { get;  }
        [DispId(10)]
        void OCR([In] MiLANGUAGES LangId = MiLANGUAGES.miLANG_SYSDEFAULT, [In] bool OCROrientImage=true, [In] bool OCRStraightenImage=true);
    }

    [ComImport, TypeIdentifier, Guid("87D6FB47-7CFA-4DB3-82CD-E8DCC5BDA7AB")]
    public interface IMiRect {
        [DispId(1)]
        int Top { get; }
        [DispId(2)]
        int Left { get; }
        [DispId(3)]
        int Right { get; }
        [DispId(4)]
        int Bottom { get; }
    }

    [Guid("895C88A9-8598-44CC-91C4-8010AE2475EB"), ComImport, TypeIdentifier]
    public interface IMiRects :System.Collections.IEnumerable {
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        object this[[In] int Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }
}
