// Stand-in for the UFPS namespaces that src/ imports (vp_FPSExamples, VP_FPUFPS); their types aren't used.
namespace vp_FPSExamples { internal static class NamespaceAnchor { } }
namespace VP_FPUFPS { internal static class NamespaceAnchor { } }
