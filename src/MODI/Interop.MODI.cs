/*
 * Declares dispatch-only COM interfaces, a language enum and a creatable coclass for a
 * document-imaging and OCR component. The types chain together: Document.Images gives Images,
 * whose indexer yields an object cast to Image; Image.Layout gives Layout with Text and Words;
 * each Words item is cast to Word, whose Rects is cast to IMiRects and enumerated as IMiRect
 * items. Every interface is called through IDispatch by its DispId, not by the member's position,
 * so the DispIds must match the server's.
 */
using System;
using System.Runtime.InteropServices;

namespace MODI {

    // Enums
    [TypeIdentifier("a5ededf4-2bbc-45f3-822b-e60c278a1a79", "MODI.MiLANGUAGES")]
    public enum MiLANGUAGES {
        /// <summary>
        /// Values go to OCR's LangId unchanged, so each must equal the number the COM server
        /// expects; hex and decimal literals are mixed, but only the value counts.
        /// </summary>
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
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocument {
        /// <summary>
        /// Changing a DispId sends the call to a different server member, while reordering members
        /// here has no effect on a dispatch-only interface.
        /// </summary>
        [DispId(3)]
        void Close([In] bool SaveChanges = false);
        [DispId(5)]
        Images Images { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(8)]
        void Create([In, MarshalAs(UnmanagedType.BStr)] string FileOpen = "");
    }

    /// <summary>
    /// TypeIdentifier makes this interface type-equivalent to any other embedded declaration with
    /// the same Guid, so objects can pass between assemblies that each carry their own copy.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("AC0D48A6-886D-4EB5-A8A1-093D60B9A84A"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImage {
        [DispId(1)]
        Layout Layout { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(2)]
        int PixelWidth { get; }
        [DispId(3)]
        int PixelHeight { get;  }
        /// <summary>
        /// A bare OCR() call uses miLANG_SYSDEFAULT with orientation and straightening both on.
        /// </summary>
        [DispId(10)]
        void OCR([In] MiLANGUAGES LangId = MiLANGUAGES.miLANG_SYSDEFAULT, [In] bool OCROrientImage=true, [In] bool OCRStraightenImage=true);
    }

    [ComImport, TypeIdentifier, Guid("87D6FB47-7CFA-4DB3-82CD-E8DCC5BDA7AB"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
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

    [Guid("895C88A9-8598-44CC-91C4-8010AE2475EB"), ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMiRects :System.Collections.IEnumerable {
        /// <summary>
        /// DispId -4 is the standard COM enumerator id; the custom marshaler wraps the returned COM
        /// enumerator so foreach works, yielding plain objects that callers cast to IMiRect.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 0 on the getter makes this the default member; it returns a bare IDispatch
        /// object, not a typed interface.
        /// </summary>
        object this[[In] int Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }

    [Guid("77096557-54CA-45C8-81C9-E70C2ABAA0FB"), ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImages {
        [DispId(1)]
        int Count { get; }
        /// <summary>
        /// Items come back as object, so a caller casts each to Image, with Count giving how many
        /// there are.
        /// </summary>
        object this[[In] int Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }

    [ComImport, TypeIdentifier, Guid("C300C846-A3FD-4A5B-AD65-4A6AB46B7821"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ILayout {
        [DispId(5)]
        string Text { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(6)]
        Words Words { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [Guid("D8363824-4B07-423B-8803-49B470434F3D"), ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWords {
        [DispId(1)]
        int Count { get; }
        object this[[In] int Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }

    [ComImport, TypeIdentifier, Guid("5612275B-B4F1-42AF-B696-360D40DF041D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWord {
        [DispId(3)]
        int LineId { get; }
        [DispId(4)]
        int RegionId { get; }
        [DispId(6)]
        string Text { [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Rects is typed object, so callers cast it to IMiRects before enumerating.
        /// </summary>
        [DispId(9)]
        object Rects { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }

    // Coclasses and their default interfaces

    [ComImport, Guid("D4073843-A58A-469A-A8E2-CFF3FF77EE4E"), CoClass(typeof(DocumentClass))]
    public interface Document : IDocument {
    }

    /// <summary>
    /// The CoClass attribute on Document lets C# code write new Document(), which activates this
    /// class by its Guid and returns it as Document; with ClassInterfaceType.None no class
    /// interface is generated, so members are reached only through Document.
    /// </summary>
    [ComImport, Guid("40942A6C-1520-4132-BDF8-BDC1F71F547B"), ClassInterface(ClassInterfaceType.None)]
    public class DocumentClass {
    }

    /// <summary>
    /// These default interfaces repeat the Guids of the I-prefixed interfaces they extend and add
    /// no members; the properties above return them so callers get typed access without a cast.
    /// </summary>
    [ComImport, Guid("77096557-54CA-45C8-81C9-E70C2ABAA0FB"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Images : IImages {
    }

    [ComImport, Guid("AC0D48A6-886D-4EB5-A8A1-093D60B9A84A"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Image : IImage {
    }

    [ComImport, Guid("C300C846-A3FD-4A5B-AD65-4A6AB46B7821"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Layout : ILayout {
    }

    [ComImport, Guid("D8363824-4B07-423B-8803-49B470434F3D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Words : IWords {
    }

    [ComImport, Guid("5612275B-B4F1-42AF-B696-360D40DF041D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Word : IWord {
    }
}
