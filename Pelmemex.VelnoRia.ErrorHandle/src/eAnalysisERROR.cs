/*
 * Declares the code lists for analysis errors and for gene expression display errors. Both lists
 * use NO_ERROR = 0 for success and positive codes grouped into blocks by area.
 */
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.ErrorHandle
{
    /// <summary>
    /// Defined List of all reported errors from Acquisition and Analysis tire
    /// 
    /// The following rules apply:
    /// 1. no change of the definitation for the existing errors
    /// 2. new errors added at the end of the function or module defintion
    /// 
    /// </summary>
    /// 
    public enum eAnalysisERROR
    {
        /// <summary>
        /// Zero means no error; every failure code below is positive.
        /// </summary>
        NO_ERROR = 0,
        NONE = NO_ERROR,
        SUCCEED = NO_ERROR,
        eER_OK = NO_ERROR,

        /// <summary>
        /// Each area owns a numeric block: data input starts at 10000, data output at 10010, and
        /// general data checks at 10017.
        /// </summary>
        DATA_INPUT_DATATYPE_ERROR                           = 10000,
        DATA_INPUT_DATA_ERROR								= 10001,
        DATA_INPUT_DIM_ERROR								= 10002,
        DATA_INPUT_NAME_ERROR								= 10003,
        DATA_INPUT_NULL_POINTER								= 10004,
        DATA_INPUT_CT_THRESHOLD                             = 10005,

        DATA_OUTPUT_MEMORY_ERROR							= 10010,
        DATA_OUTPUT_DATA_ERROR								= 10011,
        DATA_OUTPUT_NAME_ERROR								= 10012,
        DATA_OUTPUT_DATATYPE_ERROR							= 10013,
        DATA_NONE_EXIST										= 10014,
        DATA_IMAGE_NOEXIST									= 10015,
        DATA_BML_LOADSERIALIZATION_ERROR                    = 10016,
        
        DATA_CHIPRUN_NULL                                   = 10017,
        DATA_NULL_POINTER                                   = 10018,
        DATA_APPLICATION_NULL                               = 10019,
        DATA_TYPE_ERROR                                     = 10020,
        INCORRECT_DATA_FORMAT                               = DATA_TYPE_ERROR,
        DATA_INI_ERROR                                      = 10021,
        eER_NOTINITIALIZED                                  = 10022,

        /// <summary>
        /// Parameter checks start at 10120, and algorithm errors follow from 11000.
        /// </summary>
        PARAMETER_DATATYPE_ERROR							= 10120,
        PARAMETER_DATA_ERROR								= 10121,
        PARAMETER_DATA_UNDEFINED                            = 10122,
        PARAMETER_DIM_ERROR									= 10123,
        PARAMETER_DATA_NOEXIST                              = 10124,
        
        ALGORITHM_NONE_EXIST								= 11000,
        ALGORITHM_EXCUTION_ERROR							= 11001,
        ALGORITHM_CHIPCORNERS_NOT_FOPUND                    = 11002,
        ALGORITHM_MISSING_COLUMN_ROW                        = 11003,
        ALGORITHM_CHAMBER_FINDING_ERROR                     = 11004,
        ALGORITHM_CT_ERROR                                  = 11005,
        ALGORITHM_BASELINE_ERROR                            = 11006,
        ALGORITHM_EXCEPTION                                 = 11007,
        ALGORITHM_CHIPCORNERS_NOT_FOPUND_FORCED             = 11008,
        
        
        DATATYPE_NONE_EXIST									= 12000,
        CHOICE_NONE_EXIST									= 13000,
        DATA_MEMORY_ERROR                                   = 14000,
        OUT_OF_MEMORY                                       = DATA_MEMORY_ERROR,
        MEM_OUT                                             = DATA_MEMORY_ERROR,
        eER_CANNOTALLOCATER                                 = DATA_MEMORY_ERROR,
        
        /// <summary>
        /// File errors form their own block from 15000, covering missing files, log reading and
        /// framework dump reads and writes.
        /// </summary>
        FILE_NOT_FOUND                                       = 15000,
        FILE_LOGFILE_READING_ERROR                           = 15001,
        FILE_FRAMEWORKDUMP_READ_ERROR                        = 15002,
        FILE_FRAMEWORKDUMP_WRITE_ERROR                       = 15003,
        DATA_SERIALIZATION_FAILED                            = 15004,
        DATA_DESERIALIZATION_FAILED                          = 15005,
        DATA_WRITE_FILE_ERROR                                = 15006,
    }

    /// <summary>
    /// Codes for gene expression tables and graphs, kept apart from eAnalysisERROR in the 70000
    /// range. Tables start at 70000 and graphs at 71000, with the header error before the data
    /// error in each pair.
    /// </summary>
    public enum eGeneExpressionUIError
    {
        NO_ERROR = 0,

        TABLE_HEADERS_ERROR = 70000,
        TABLE_DATA_ERROR = 70001,
        GRAPH_HEADERS_ERROR = 71000,
        GRAPH_DATA_ERROR = 71001,
    }

}
