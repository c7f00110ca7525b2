namespace WatchfulCore.Reports.Sodena;

// Codes of the Sodena export. The grabship* and SODENAMarqEnum values are the project's own
// area colour, line type and point type codes (1 up); the global* values are the codes written
// to the TurboWin records.

public enum ColourEnum { Black, Magenta, Green, Red, White, Aqua, Yellow, Blue }

public enum grabshipColorEnum { Red = 1, Blue, Yellow, Green, Ochre, Pink, Orange, Purple, White }

public enum globalColorEnum { BLACK, RED, BLUE, YELLOW, GREEN, OCHRE, PINK, ORANGE, PURPLE, WHITE }

public enum grabshipEnum { Solid = 1, Dashed }

public enum globalLineEnum { SOLID, DASHED }

public enum SODENAMarqEnum { Cross_Large = 1, Cross_Small, Ship_Large, Ship_Small, Dot_Large, Dot_Small, Circle_Large, Circle_Small }

public enum globalMarkerEnum { CROSSLARGE, CROSSSMALL, SHIP33M, SHIP25M, DOTLARGE, DOTSMALL, CIRCLELARGE, CIRCLESMALL }
